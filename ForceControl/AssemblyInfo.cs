using System.Runtime.CompilerServices; [assembly: InternalsVisibleTo("ForceControl.Tests")]
