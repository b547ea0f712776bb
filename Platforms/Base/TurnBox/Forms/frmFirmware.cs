/*
 * Lets the user pick a .bin firmware file and streams it to the connected device on a separate
 * thread, showing progress and a result dialog. buttonUpdate_Click validates the file and the
 * connection, asks for confirmation and starts UpdateFirmware. UpdateFirmware sends the file's
 * CRC, opens the firmware file on the device, waits for it to report ready, writes the file in
 * chunks, closes it and waits for the verdict before restarting the device. The device's
 * FirmwareUpdating flag is shared by the handlers: it blocks a second update and browsing, and
 * makes FormClosing ask before aborting a running update.
 */
using PlatformCommon.Interface;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Controls;

namespace Platforms.Base.TurnBox.Forms
{
    public partial class frmFirmware : Form
    {
        IPlatform _platform;
        /// <summary>
        /// Device object taken from the platform under the "Device" key; its FirmwareUpdating,
        /// IsConnected and State.Feedback values drive the handlers in this form.
        /// </summary>
        DeviceManager _device;
        /// <summary>
        /// Copied from the text box by buttonUpdate_Click before the worker thread starts, and read
        /// by UpdateFirmware.
        /// </summary>
        string filePath = "";
        /// <summary>
        /// Shared by both wait loops in UpdateFirmware; each loop restarts the watch and sets
        /// timedOut once its own limit passes.
        /// </summary>
        Stopwatch timeoutWatch = new Stopwatch();
        bool timedOut = false;
        /// <summary>
        /// Checked by both wait loops and by the write loop to stop early; it is reset to false as
        /// soon as the file is opened.
        /// </summary>
        bool fwCancel = false;
        Thread updateThread;

        public frmFirmware(IPlatform platform)
        {
            _platform = platform;
            _device = (DeviceManager)_platform.GetObject("Device");

            InitializeComponent();
            Utilities.FixChildControls(this, true, true, true, true);

            // Created anew and started by each buttonUpdate_Click, so the polling loops never block
            // the UI thread.
            updateThread = new Thread(UpdateFirmware);
        }

        /// <summary>
        /// Checks run in this order: an update already running, a missing file, then a disconnected
        /// device. Each failed check shows a dialog and returns before anything is sent to the
        /// device, and only an OK answer to the confirmation starts the worker thread.
        /// </summary>
        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            if (_device.FirmwareUpdating)
            {
                BetterDialog.ShowDialog(this, "Error", "Update in progress", "A firmware update is already in progress.", "", "OK", ResourceCommon.StatusAnnotations_Information_32xLG_color);
                return;
            }

            filePath = textFileName.Text;

            if (!File.Exists(filePath))
            {
                BetterDialog.ShowDialog(this, "Error", "File not found", "The file cannot be found.", "", "OK", ResourceCommon.StatusAnnotations_Critical_32xLG_color);
                return;
            }

            if (!_device.IsConnected)
            {
                BetterDialog.ShowDialog(this, "Error", "Disconnected", "Device disconnected.", "", "OK", ResourceCommon.StatusAnnotations_Critical_32xLG_color);
                return;
            }


            if (BetterDialog.ShowDialog(this, "Update Firmware", "Continue with update?", "Please do not power off device or computer while firmware update is in progress.", "Yes", "No", ResourceCommon.StatusAnnotations_Help_and_inconclusive_32xLG_color) == DialogResult.OK)
            {
                (updateThread = new Thread(UpdateFirmware)).Start();
            }
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            if (_device.FirmwareUpdating)
            {
                MessageBox.Show(this, "Firmware is updating.", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Clears the previous name so the dialog opens empty, limits it to .bin files and
            // starts it in a Firmware folder beside the executable.
            openFileDialogFirmware.FileName = "";
            openFileDialogFirmware.Filter = "BIN File (*.bin)| *.bin";
            openFileDialogFirmware.InitialDirectory = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Firmware");

            if (openFileDialogFirmware.ShowDialog() == DialogResult.OK)
            {
                textFileName.Text = openFileDialogFirmware.FileName;
            }
        }

        private void openFileDialogFirmware_FileOk(object sender, CancelEventArgs e)
        {

        }

        private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Runs on updateThread. FirmwareUpdating is set first so the other handlers see the update
        /// as running. The timeout path, the final outcome path and the catch block each clear it
        /// again, and UI work is marshalled through Utilities.ThreadSafe.
        /// </summary>
        public void UpdateFirmware()
        {
            try
            {
                _device.FirmwareUpdating = true;

                Utilities.ThreadSafe(this, () => { UseWaitCursor = true; });


                Thread.Sleep(250);

                Crc32 crcAlg = new Crc32();
                byte[] crc;


                using (var fs = File.Open(filePath, FileMode.Open, FileAccess.Read))
                {
                    fwCancel = false;
                    // Hashes the whole file with Crc32 and reverses the hash bytes before sending
                    // them as the CRC. The write loop seeks to each chunk's offset itself, so the
                    // stream position left by hashing does not affect it.
                    crc = Enumerable.Reverse(crcAlg.ComputeHash(fs)).ToArray();

                    // The CRC is sent before the device is told to open its firmware file.
                    _device.SetConfig(ConfigType.CONFIG_SETCRC, crc, true);
                    _device.SetConfig(ConfigType.CONFIG_OPENFIRMWARE, new byte[1], true);

                    timeoutWatch.Restart();
                    timedOut = false;

                    // Polls until the device's feedback message becomes MESG_FILE_READY and gives
                    // up after 10 seconds; the 10 ms sleep keeps the loop from spinning.
                    while (_device.State.Feedback.Message != (byte)Promethium.CommProtocol.MESG_COMMAND_FEEDBACK.MESG_FILE_READY)
                    {
                        if (fwCancel)
                        {
                            return;
                        }

                        if (timeoutWatch.ElapsedMilliseconds > 10000)
                        {
                            timedOut = true;
                            break;
                        }


                        _device.Poll(false, 10000);
                        Thread.Sleep(10);
                    }

                    if (timedOut)
                    {
                        Utilities.ThreadSafe(this, () =>
                        {
                            BetterDialog.ShowDialog(this, "Error", "Operation timed out", "Timed out while waiting for file to open for writing.\n\nDevice will now Reset.", "", "OK", ResourceCommon.StatusAnnotations_Critical_32xLG_color);

                        });

                        // This path returns early and skips the cleanup at the end of the method,
                        // so the flag and the cursor are cleared here.
                        _device.SetConfig(ConfigType.CONFIG_RESTART, new byte[1], true);
                        _device.OnDisconnect();
                        _device.FirmwareUpdating = false;
                        Utilities.ThreadSafe(this, () => { UseWaitCursor = false; });

                        return;
                    }

                    // Chunk size follows the device's reported feedback version: 8 bytes, or 60
                    // from version 5 on. Each datagram is one length byte followed by up to
                    // payloadSize data bytes.
                    byte payloadSize = 8;

                    if (_device.State.Feedback.Version >= 5)
                    {
                        payloadSize = 60;
                    }

                    byte[] datagram = new byte[payloadSize + 1];

                    for (int i = 0; i < fs.Length; i += payloadSize)
                    {
                        if (fwCancel)
                        {
                            break;
                        }


                        // The last chunk carries only what remains. For a 20-byte file with an
                        // 8-byte payload, offsets 0 and 8 send 8 bytes each, and offset 16 sends
                        // 20 - 16 = 4.
                        if (i + payloadSize > fs.Length)
                        {
                            datagram[0] = (byte)(fs.Length - i);
                        }
                        else
                        {
                            datagram[0] = payloadSize;
                        }

                        fs.Seek(i, SeekOrigin.Begin);
                        // Reads the chunk into datagram after the length byte, up to the length
                        // just stored in datagram[0].
                        fs.Read(datagram, 1, datagram[0]);

                        _device.SetConfig(ConfigType.CONFIG_WRITEFIRMWARE, datagram, true);

                        // Shows the percentage of the file sent before this chunk: with 20 bytes
                        // and i = 16 that is (int)(100.0 / 20 * 16) = 80. The bar is set to 100
                        // once the loop ends.
                        Utilities.ThreadSafe(this, () => { progressBar.Value = (int)(100.0 / fs.Length * i); });


                        _device.Poll(false, 2000);
                    }
                    Utilities.ThreadSafe(this, () => { progressBar.Value = 100; });

                    _device.SetConfig(ConfigType.CONFIG_CLOSEFIRMWARE, new byte[1], true);

                    timeoutWatch.Restart();
                    timedOut = false;

                    // After CONFIG_CLOSEFIRMWARE this waits up to 20 seconds for the feedback
                    // message to move off MESG_FILE_READY. Whatever message the device then holds
                    // selects one of the outcomes below.
                    while (_device.State.Feedback.Message == (byte)Promethium.CommProtocol.MESG_COMMAND_FEEDBACK.MESG_FILE_READY)
                    {
                        if (fwCancel)
                        {
                            break;
                        }

                        if (timeoutWatch.ElapsedMilliseconds > 20000)
                        {
                            timedOut = true;
                            break;
                        }


                        _device.Poll(false, 20000);
                        Thread.Sleep(10);
                    }

                    timeoutWatch.Stop();

                    // Each outcome shows its own dialog and then restarts and disconnects the
                    // device; any message other than MESG_FILE_FAILED or MESG_CMD_OK is reported
                    // as an unknown response.
                    if (timedOut)
                    {
                        Utilities.ThreadSafe(this, () =>
                        {
                            BetterDialog.ShowDialog(this, "Error", "Operation timed out", "Timed out waiting for confirmation.\n\nDevice will now Reset.", "", "OK", ResourceCommon.StatusAnnotations_Critical_32xLG_color);

                        });

                        _device.SetConfig(ConfigType.CONFIG_RESTART, new byte[1], true);
                        _device.OnDisconnect();
                    }

                    else if (_device.State.Feedback.Message == (byte)Promethium.CommProtocol.MESG_COMMAND_FEEDBACK.MESG_FILE_FAILED)
                    {
                        Utilities.ThreadSafe(this, () =>
                        {
                            BetterDialog.ShowDialog(this, "Error", "Firmware update failed", "Device will now Reset.", "", "OK", ResourceCommon.StatusAnnotations_Critical_32xLG_color);

                        });

                        _device.SetConfig(ConfigType.CONFIG_RESTART, new byte[1], true);
                        _device.OnDisconnect();
                    }

                    else if (_device.State.Feedback.Message == (byte)Promethium.CommProtocol.MESG_COMMAND_FEEDBACK.MESG_CMD_OK)

                    {
                        Utilities.ThreadSafe(this, () =>
                        {
                            BetterDialog.ShowDialog(this, "Success", "Firmware update successful", "Device will now Reset.", "", "OK", ResourceCommon.StatusAnnotations_Complete_and_ok_32xLG_color);

                        });

                        _device.SetConfig(ConfigType.CONFIG_RESTART, new byte[1], true);
                        _device.OnDisconnect();
                    }

                    else
                    {
                        Utilities.ThreadSafe(this, () =>
                        {
                            BetterDialog.ShowDialog(this, "Error", "Unknown response", "Device will now Reset.", "", "OK", ResourceCommon.StatusAnnotations_Critical_32xLG_color);

                        });

                        _device.SetConfig(ConfigType.CONFIG_RESTART, new byte[1], true);
                        _device.OnDisconnect();
                    }

                    // The flag is cleared before Close so that frmFirmware_FormClosing lets the
                    // form close without the abort prompt.
                    _device.FirmwareUpdating = false;
                    Utilities.ThreadSafe(this, () => { progressBar.Value = 0; });

                    Utilities.ThreadSafe(this, () => { UseWaitCursor = false; });

                    Utilities.ThreadSafe(this, () => { Close(); });
                }
            }

            catch (Exception x)
            {
                // Any exception during the update clears the flag and shows its message. A failure
                // while showing that dialog or resetting the cursor is swallowed, so nothing
                // escapes the thread.
                _device.FirmwareUpdating = false;

                try
                {
                    Utilities.ThreadSafe(this, () =>
                    {
                        BetterDialog.ShowDialog(this, "Error", "Firmware update error", x.Message, "", "OK", ResourceCommon.StatusAnnotations_Critical_32xLG_color);

                    });
                    Utilities.ThreadSafe(this, () => { UseWaitCursor = false; });
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Runs the same update routine on the designer's BackgroundWorker thread.
        /// </summary>
        private void backgroundWorkerUpdate_DoWork(object sender, DoWorkEventArgs e)
        {
            UpdateFirmware();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void frmFirmware_Load(object sender, EventArgs e)
        {
            // Shows the device's feedback version only when connected and above zero; otherwise
            // the label keeps the designer's "Unknown" text.
            if (_device.IsConnected && _device.State.Feedback.Version > 0)
            {
                labelVersion.Text = "Current Version\nv" + _device.State.Feedback.Version;
            }
        }

        /// <summary>
        /// While an update runs, Yes aborts updateThread and clears the flag so the form closes,
        /// and No cancels the close.
        /// </summary>
        private void frmFirmware_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_device.FirmwareUpdating)
            {
                if (BetterDialog.ShowDialog(this, "Abort", "Abort firmware update?", "", "Yes", "No", ResourceCommon.StatusAnnotations_Help_and_inconclusive_32xLG_color) == DialogResult.OK)
                {
                    updateThread.Abort();

                    _device.FirmwareUpdating = false;
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        private void timerGUI_Tick(object sender, EventArgs e)
        {
        }
    }
}
