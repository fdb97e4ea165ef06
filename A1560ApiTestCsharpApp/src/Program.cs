/*
 * Runs a keyboard menu that drives one shared A1560 device object: it sends commands, sets integer
 * parameters and runs a timed acquisition demo. ProgramMenuLoop shows a list of keyed MenuItem
 * entries, runs the entry whose key was pressed, and opens the parameter list through an extra
 * main-menu entry it adds itself. Two DataReceived handlers react to incoming scans. One,
 * subscribed for the whole session, writes a status line at the bottom of the window. The other is
 * subscribed only during the demo and counts scans and tracks their highest sample. Menu drawing
 * and the status line take the same ConsoleLock so their cursor moves cannot interleave.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using A1560APICOM;

namespace A1560ApiTestCsharpApp
{
    class Program
    {
        /// <summary>
        /// The single device instance used by every menu action and both data handlers.
        /// </summary>
        private static readonly A1560 Device = new A1560();

        /// <summary>
        /// Written by DeviceDataReceivedDemo and polled by FullCycleDemo's wait loop. FullCycleDemo
        /// resets it at the start of each demo.
        /// </summary>
        private static int _demoAscansReceived;
        /// <summary>
        /// Running maximum across all demo scans. It starts each demo at int.MinValue so the first
        /// scan always replaces it.
        /// </summary>
        private static int _maximumPositivePeak;

        /// <summary>
        /// Main menu entries, matched against the pressed key's character. Key '6' is missing here
        /// because the ProgramMenuLoop constructor appends it. Connect and Set new IP read their
        /// argument as a line typed after the description prompt.
        /// </summary>
        private static readonly List<MenuItem> DeviceCommands = new List<MenuItem>
        {
            new MenuItem
            {
                Description = "Connect",
                Action = () => Device.Connect(Console.ReadLine()),
                CharacterToInvoke = '1'
            },
            new MenuItem
            {
                Description = "Disconnect",
                Action = () => Device.Disconnect(),
                CharacterToInvoke = '2'
            },
            new MenuItem
            {
                Description = "Set new IP address",
                Action = () => Device.SetNewIp(Console.ReadLine()),
                CharacterToInvoke = '3'
            },
            new MenuItem
            {
                Description = "Full demo cycle",
                Action = FullCycleDemo,
                CharacterToInvoke = '4'
            },
            new MenuItem
            {
                Description = "Start",
                Action = Device.Start,
                CharacterToInvoke = '5'
            },
            new MenuItem
            {
                Description = "Stop",
                Action = Device.Stop,
                CharacterToInvoke = '7'
            },
            new MenuItem
            {
                Description = "Flush",
                Action = Device.Flush,
                CharacterToInvoke = '8'
            }
        };

        /// <summary>
        /// Each entry reads a line and applies int.Parse. Text that is not a number throws
        /// FormatException, which PerformAction prints, and the property is left unchanged. Keys A
        /// to E are uppercase and KeyChar matching is case-sensitive, so pressing 'a' matches
        /// nothing and just redraws the menu.
        /// </summary>
        private static readonly List<MenuItem> DeviceParameters = new List<MenuItem>
        {
            new MenuItem
            {
                Description = "VectorLengthSamples",
                Action = () => Device.VectorLengthSamples = int.Parse(Console.ReadLine()),
                CharacterToInvoke = '1'
            },
            new MenuItem
            {
                Description = "SamplingFrequencyMhz",
                Action = () => Device.SamplingFrequencyMhz = int.Parse(Console.ReadLine()),
                CharacterToInvoke = '2'
            },
            new MenuItem
            {
                Description = "TriggeringMode",
                Action = () => Device.TriggeringMode = int.Parse(Console.ReadLine()),
                CharacterToInvoke = '3'
            },
            new MenuItem
            {
                Description = "TriggeringIntervalUs",
                Action = () => Device.TriggeringIntervalUs = int.Parse(Console.ReadLine()),
                CharacterToInvoke = '4'
            },
            new MenuItem
            {
                Description = "GainDb",
                Action = () => Device.GainDb = int.Parse(Console.ReadLine()),
                CharacterToInvoke = '5'
            },
            new MenuItem
            {
                Description = "InputFilterNumber",
                Action = () => Device.InputFilterNumber = int.Parse(Console.ReadLine()),
                CharacterToInvoke = '6'
            },
            new MenuItem
            {
                Description = "PulseVoltage",
                Action = () => Device.PulseVoltage = int.Parse(Console.ReadLine()),
                CharacterToInvoke = '7'
            },
            new MenuItem
            {
                Description = "BurstFrequencyKhz",
                Action = () => Device.BurstFrequencyKhz = int.Parse(Console.ReadLine()),
                CharacterToInvoke = '8'
            },
            new MenuItem
            {
                Description = "BurstPeriodNs",
                Action = () => Device.BurstPeriodNs = int.Parse(Console.ReadLine()),
                CharacterToInvoke = '9'
            },
            new MenuItem
            {
                Description = "BurstLengthNumber",
                Action = () => Device.BurstLengthNumber = int.Parse(Console.ReadLine()),
                CharacterToInvoke = 'A'
            },
            new MenuItem
            {
                Description = "TransducerType",
                Action = () => Device.TransducerType = int.Parse(Console.ReadLine()),
                CharacterToInvoke = 'B'
            },
            new MenuItem
            {
                Description = "AveragingFactor",
                Action = () => Device.AveragingFactor = int.Parse(Console.ReadLine()),
                CharacterToInvoke = 'C'
            },
            new MenuItem
            {
                Description = "AveragingPeriodNs",
                Action = () => Device.AveragingPeriodNs = int.Parse(Console.ReadLine()),
                CharacterToInvoke = 'D'
            },
            new MenuItem
            {
                Description = "AveragingRandomValueNs",
                Action = () => Device.AveragingRandomValueNs = int.Parse(Console.ReadLine()),
                CharacterToInvoke = 'E'
            }
        };

        /// <summary>
        /// Must stay below both lists, because static field initializers run in textual order.
        /// Declared earlier, it would receive null lists and the constructor's Add would throw.
        /// </summary>
        private static readonly ProgramMenuLoop ProgramMenuLoop = new ProgramMenuLoop(DeviceCommands, DeviceParameters);

        /// <summary>
        /// Connect, Stop and Flush run before the trigger settings are applied. The handler is
        /// subscribed before Start so the first scan is counted. If the wait times out, the
        /// TimeoutException skips Stop and Disconnect, leaving the device connected, and
        /// PerformAction reports it.
        /// </summary>
        private static void FullCycleDemo()
        {
            Device.Connect(Console.ReadLine());
            Device.Stop();
            Device.Flush();
            Device.TriggeringMode = 1;
            Device.TriggeringIntervalUs = 100000;
            Device.DataReceived += DeviceDataReceivedDemo;
            try
            {
                _demoAscansReceived = 0;
                // With every sample at -5, the first scan sets this to -5. A starting value of
                // zero would have reported 0 instead.
                _maximumPositivePeak = int.MinValue;
                Console.WriteLine($"Device S/N: {Device.SerialNumber}");
                Console.WriteLine($"Device variant: {Device.UnitVersion}");
                Console.WriteLine($"Firmware version: {Device.FirmwareVersion}");
                Console.WriteLine($"Protocol version: {Device.ProtocolVersion}");
                Device.Start();
                // Ten scans take about a second on the 100 ms timer; if the device stops sending
                // or the connection drops, the demo gives up instead of waiting forever.
                var deadline = DateTime.Now.AddSeconds(10);
                while (_demoAscansReceived < 10 && DateTime.Now < deadline) Thread.Sleep(50);
                // Also catches scans arriving in the window before the deadline check, since the
                // counter is tested again after the loop exits.
                if (_demoAscansReceived < 10) throw new TimeoutException($"Only {_demoAscansReceived} of 10 A-scans arrived");
                Device.Stop();
                Device.Disconnect();
            }
            finally
            {
                // Unsubscribing, also when the demo fails, stops a later menu Start from changing
                // the counters of a finished demo, and a later demo from counting each scan twice.
                Device.DataReceived -= DeviceDataReceivedDemo;
            }
            // Reached only when all ten scans arrived, so the maximum reflects at least ten
            // vectors.
            Console.WriteLine($"Acquired 10 A-scans, maximum positive peak is {_maximumPositivePeak}");
        }

        /// <summary>
        /// Finds this scan's highest sample and folds it into the running maximum. For a vector of
        /// -3, 7, 2 the peak is 7. An empty vector leaves peak at int.MinValue, so the maximum is
        /// unchanged.
        /// </summary>
        private static void DeviceDataReceivedDemo(AcquisitionData data)
        {
            _demoAscansReceived++;
            var peak = int.MinValue;
            foreach (short s in data.Vector)
            {
                if (s > peak) peak = s;
            }
            if (peak > _maximumPositivePeak) _maximumPositivePeak = peak;
        }

        /// <summary>
        /// The status handler stays subscribed for the whole menu session. After Escape on the main
        /// menu it is removed and the device is disconnected.
        /// </summary>
        public static void Main(string[] args)
        {
            Device.DataReceived += DeviceDataReceived;
            ProgramMenuLoop.RunMainMenuLoop();
            Device.DataReceived -= DeviceDataReceived;
            Device.Disconnect();
        }

        /// <summary>
        /// Prints the first three Ctp values as four-digit hex, so 26 appears as 001A. The line is
        /// written on the window's bottom row, and the cursor is then moved back so typing in the
        /// menu continues where it was.
        /// </summary>
        private static void DeviceDataReceived(AcquisitionData data)
        {
            var s = $"Last ascan CTP: {data.Ctp[0]:X04}:{data.Ctp[1]:X04}:{data.Ctp[2]:X04}  Packet: {data.Id} Length: {data.Vector.Length} samples";
            lock (ProgramMenuLoop.ConsoleLock)
            {
                var top = Console.CursorTop;
                var left = Console.CursorLeft;
                Console.CursorTop = Console.WindowTop + Console.WindowHeight - 1;
                Console.CursorLeft = 0;
                Console.Write(s);
                Console.CursorLeft = left;
                Console.CursorTop = top;
            }
        }
    }

    /// <summary>
    /// Plain data holder. CharacterToInvoke is compared directly with ConsoleKeyInfo.KeyChar.
    /// </summary>
    class MenuItem
    {
        public string Description;
        public char CharacterToInvoke;
        public Action Action;
    }

    class ProgramMenuLoop
    {
        /// <summary>
        /// Public so Program's status handler can lock on the same object as the menu drawing.
        /// </summary>
        public readonly object ConsoleLock = new object();
        private List<MenuItem> _deviceCommands;
        private List<MenuItem> _deviceParameters;

        /// <summary>
        /// Changes the caller's command list by appending the '6' entry. Building a second loop
        /// over the same list would add a duplicate entry, and only the first would ever run.
        /// </summary>
        public ProgramMenuLoop(List<MenuItem> deviceCommands, List<MenuItem> deviceParameters)
        {
            _deviceCommands = deviceCommands;
            _deviceParameters = deviceParameters;

            _deviceCommands.Add( new MenuItem
            {
                Description = "Set device parameters",
                Action = RunParameterMenuLoop,
                CharacterToInvoke = '6'
            });
        }

        public void RunMainMenuLoop()
        {
            MenuLoop(_deviceCommands);
        }

        private void RunParameterMenuLoop()
        {
            MenuLoop(_deviceParameters);
        }

        /// <summary>
        /// Redraws the menu on every pass. ReadKey sits outside the lock, so the status line can
        /// keep updating while the loop waits for input. In the parameter menu, Escape returns into
        /// the PerformAction call that started it, which then prints OK and waits for a key before
        /// the main menu redraws.
        /// </summary>
        private void MenuLoop(List<MenuItem> menuItems)
        {

            while (true)
            {
                lock (ConsoleLock)
                {
                    ShowMenuItems(menuItems);
                    Console.CursorTop = Console.WindowTop + Console.WindowHeight / 2;
                    Console.CursorLeft = 0;
                    Console.WriteLine("Please select menu item (ESC to exit): ");
                }
                var key = Console.ReadKey();
                if (key.Key == ConsoleKey.Escape)
                {
                    Console.Clear();
                    return;
                }
                // When two entries share a key, the first in list order runs, because of the
                // break.
                foreach (var mi in menuItems)
                {
                    if (key.KeyChar != mi.CharacterToInvoke) continue;
                    PerformAction(mi);
                    break;
                }
            }
        }

        /// <summary>
        /// Any exception from the action is caught and printed instead of OK, so a failed command
        /// never ends the menu loop. Either way, the method waits for one key press before
        /// returning.
        /// </summary>
        private void PerformAction(MenuItem menuItem)
        {
            try
            {
                lock (ConsoleLock)
                {
                    Console.Clear();
                    Console.Write(menuItem.Description + ": ");
                }
                // Runs without the lock, so input prompts inside the action and status-line writes
                // can proceed concurrently.
                menuItem.Action.Invoke();
                lock(ConsoleLock) Console.Write("OK");
            }
            catch (Exception exception)
            {
                lock (ConsoleLock)
                {
                    Console.WriteLine();
                    Console.WriteLine($"{exception.GetType()} exception: {exception.Message}");
                }
            }
            lock (ConsoleLock)
            {
                Console.CursorTop = Console.WindowTop + Console.WindowHeight / 2;
                Console.CursorLeft = 0;
                Console.WriteLine("Press any key");
            }
            Console.ReadKey();
        }

        /// <summary>
        /// Expects its caller to hold ConsoleLock. The Clear also wipes the status line until the
        /// next scan arrives.
        /// </summary>
        private void ShowMenuItems(List<MenuItem> menuItems)
        {
            Console.Clear();
            foreach (var mi in menuItems)
            {
                Console.WriteLine($"{mi.CharacterToInvoke}: {mi.Description}");
            }
        }
    }
}
