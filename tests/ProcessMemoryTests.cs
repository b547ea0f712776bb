using PlatformCommon.ProcessMemory;
using Xunit;

namespace ForceControl.Tests
{
    public class ProcessMemoryTests
    {
        [Fact]
        public void FindKeyMatchesWildcardsAndAPointerChainReads()
        {
            // a near miss (last byte) before the signature; the signature's operand leads to a chain
            const string image = @"
map 0x10000000 0x10000
0x10000100 hex 48 8D 1D 00 00 00 00 48 89 74 25
0x10000200 hex 48 8D 1D F9 0D 00 00 48 89 74 24
0x10001000 i64 0x10002000
0x10002040 i64 0x10003000
0x10003010 f32 1.5 -2 3
";
            using (new StandInGame("fc-memtest", image))
            {
                Assert.True(ProcessMemory.Find(new[] { "nosuchgame", "fc-memtest" }));
                Assert.True(ProcessMemory.IsRunning);
                Assert.Equal("fc-memtest", ProcessMemory.ProcessName);
                long match = ProcessMemory.FindKey("48 8D 1D ? ? ? ? 48 89 74 24");
                Assert.Equal(0x10000200, match);
                Assert.Equal(0, ProcessMemory.FindKey("48 8D 1D ? ? ? ? 48 89 74 26"));
                long mainPointer = match + 7 + ProcessMemory.GetInt(match + 3);
                Assert.Equal(0x10001000, mainPointer);
                long data = ProcessMemory.GetLong(ProcessMemory.GetLong(mainPointer) + 0x40);
                Assert.Equal(1.5f, ProcessMemory.GetFloat(data + 0x10));
                ProcessMath.Vector3f v = ProcessMemory.Get<ProcessMath.Vector3f>(data + 0x10);
                Assert.Equal(-2f, v.Y);
                Assert.Equal(3f, v.Z);
            }
            Assert.False(ProcessMemory.IsRunning);
        }
    }
}
