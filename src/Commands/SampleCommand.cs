/*
 * Runs one sample on a device channel as a start, poll and finish sequence over the shared host
 * comms link. TakeSampleStart sends a CMD_SAMPLE command under the comms lock and sets a deadline
 * from the channel's warm-up period. TakeSampleProcess is then polled, reading replies into that
 * same command object to track progress until its Cmd comes back as CMD_NONE or the deadline
 * passes. TakeSampleGetResult decodes the value or error, or TakeSampleCancel abandons it, and
 * each of them clears the command and releases the lock. All state sits in static fields, so only
 * one sample can be pending at a time; TakeSample runs the whole sequence with a 250 ms poll.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using WelvoRix.Messages;


namespace WelvoRix.Commands
{
    internal class SampleCommand
    {
        /// <summary>
        /// Also returns ERR_NO_CONNECTION when a sample is already pending, because a non-null
        /// takeSampleCmd blocks a second start.
        /// </summary>
        public static async Task<int> TakeSampleStart(int ch)
        {
            int retVal = U_ErrorCode.ERR_NO_ERROR;

            progress_pc = 0;
            if (UHostComms.ConnectedAndSynced() && takeSampleCmd == null)
            {
                takeSampleCh = ch;
                takeSampleCmd = new StationCmd();
                takeSampleCmd.Cmd = StationCmd.CmdEnum.CMD_SAMPLE;
                takeSampleCmd.Res = 1;
                takeSampleCmd.Data[0] = ch;
                takeSampleCmd.Data[1] = -1;
                takeSampleCmd.Data[2] = 0;
                takeSampleCmd.Data[3] = 0;
                // After a successful write the lock is held until TakeSampleGetResult or
                // TakeSampleCancel; if the write fails it is released straight away below.
                await UHostComms.CommsLock("SampleCmd");
                if (await UHostComms.WriteMessage(takeSampleCmd))
                {
                    // Expected sample time is warm-up + 20 secs
                    takeSampleTimeout = U_DeviceProxy.channelCfg[ch].WarmupPeriod;
                    // For example, a 10 s warm-up gives 310 s for types 29 to 31 and 30 s for any
                    // other type.
                    switch(U_DeviceProxy.channelCfg[ch].Type)
                    {
                        // Soil moisture sensor integration period is 5 minutes. 
                        case 29:
                        case 30:
                        case 31:
                            takeSampleTimeout += 5 * 60;
                            break;
                        default:
                            takeSampleTimeout += 20;
                            break;
                    }
                    takeSampleStart = System.DateTime.Now;
                }
                else
                {
                    takeSampleCmd = null;
                    retVal = U_ErrorCode.ERR_NO_CONNECTION;
                    UHostComms.CommsUnlock("SampleCmd");
                }
            }
            else
            {
                retVal = U_ErrorCode.ERR_NO_CONNECTION;
            }

            return retVal;
        }



        /// <summary>
        /// Call only after a successful TakeSampleStart, since it reads takeSampleCmd and
        /// takeSampleStart; a read that returns false leaves progress as it was.
        /// </summary>
        public static async Task<(bool complete, int progress_pc)> TakeSampleProcess()
        {
            bool complete = false;
            if ((System.DateTime.Now - takeSampleStart).TotalSeconds < takeSampleTimeout)
            {
                if (await UHostComms.ReadMessage(takeSampleCmd,false))
                {
                    if (takeSampleCmd.Cmd != StationCmd.CmdEnum.CMD_NONE)
                    {
                        // Data[4] holds the device's progress figure; with no warm-up it runs from
                        // 50 to 100 and is rescaled, so 75 becomes (75 - 50) * 2 = 50.
                        progress_pc = takeSampleCmd.Data[4];
                        if (U_DeviceProxy.channelCfg[takeSampleCh].WarmupPeriod == 0)
                        {
                            // Go from 50 - 100 if there;s no warm-up period.
                            progress_pc = (progress_pc - 50) * 2;
                        }
                    }
                    else
                    {
                        // Sample is complete, get result
                        progress_pc = 100;
                        complete = true; 
                    }
                }
            }
            else
            {
                // On timeout the command's Cmd is still not CMD_NONE, so TakeSampleGetResult
                // reports ERR_SAMPLE_TIMEOUT.
                progress_pc = 100;
                complete = true;
            }
            return (complete: complete, progress_pc: progress_pc);
        }

        /// <summary>
        /// On success Data[1] holds either a scaled integer or, when Data[2] is non-zero, the raw
        /// bits of an IEEE single; on failure Data[3] may hold the device's error code, and the
        /// sample is left unchanged.
        /// </summary>
        public static int TakeSampleGetResult(ref float sample)
        {
            int error = U_ErrorCode.ERR_NO_ERROR;
            if (takeSampleCmd.Cmd == StationCmd.CmdEnum.CMD_NONE)
            {
                if (takeSampleCmd.Res == 0)
                {
                    // Success
                    if (takeSampleCmd.Data[2] == 0)
                    {
                        // Integer result
                        int scale = 1;
                        // Builds 10 to the power of the channel's Scale, so Data[1] = 1234 with
                        // Scale 2 gives 12.34; a Scale of 0 or less leaves a divisor of 1.
                        for (int i = 0; i < U_DeviceProxy.channelCfg[takeSampleCh].Scale; i++)
                        {
                            scale *= 10;
                        }
                        sample = (float)takeSampleCmd.Data[1] / scale;
                    }
                    else
                    {
                        // IEEE Float result
                        sample = System.BitConverter.ToSingle(System.BitConverter.GetBytes(takeSampleCmd.Data[1]), 0);
                    }
                }
                else
                {
                    if (takeSampleCmd.Data[3] != 0)
                    {
                        // Special sample error
                        error = takeSampleCmd.Data[3];
                    }
                    else
                    {
                        // Unknown sample error
                        error = U_ErrorCode.ERR_UNKNOWN_ERROR;
                    }
                }
            }
            else
            {
                // We didn;t get a valid response to request - the sample timed out.
                error = U_ErrorCode.ERR_SAMPLE_TIMEOUT;
            }
            // Clearing the command and unlocking on every outcome is what lets the next
            // TakeSampleStart go ahead.
            takeSampleCmd = null;
            UHostComms.CommsUnlock(null);
            return error;
        }

        public static void TakeSampleCancel()
        {
            takeSampleCmd = null;
            UHostComms.CommsUnlock(null);
        }

        public static async Task<(int error, float sample)> TakeSample(int ch)
        {
            float sample = 0;

            var retVal = await TakeSampleStart(ch);
            if (retVal == U_ErrorCode.ERR_NO_ERROR)
            {
                bool complete;
                do
                {
                    System.Threading.Thread.Sleep(250);
                    (complete, progress_pc) = await TakeSampleProcess();
                } while (!complete);

                retVal = SampleCommand.TakeSampleGetResult(ref sample);
            }

            return (error: retVal, sample: sample);
        }

        private static int takeSampleTimeout;
        private static int takeSampleCh;
        private static System.DateTime takeSampleStart;
        private static int progress_pc;
        /// <summary>
        /// Non-null only while a sample is pending; TakeSampleProcess reads the replies into this
        /// same object.
        /// </summary>
        private static StationCmd takeSampleCmd = null;
    }
}
