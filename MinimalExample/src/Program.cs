/*
 * Connects using the first argument or a default address, subscribes a handler and starts
 * acquisition, then waits for a key before disconnecting.
 */
using System;
using System.Linq;
using A1560APICOM;

namespace MinimalExample
{
    class Program
    {
        private static readonly A1560 A1560 = new A1560();

        static void Main(string[] args)
        {
            A1560.Connect(args.Length > 0 ? args[0] : "192.168.1.2");
            A1560.Stop();
            A1560.TriggeringMode = 0;
            A1560.DataReceived += A1560OnDataReceived;
            A1560.Start();

            Console.ReadKey();
            A1560.Disconnect();
        }

        private static void A1560OnDataReceived(AcquisitionData data)
        {
           
            var vec = data.Vector;
            // Each of the first three Ctp entries prints as eight uppercase hex digits.
            Console.WriteLine($"Vector received, Length: {vec.Length} samples, " 
                              + $"CTP={data.Ctp[0]:X08}:{data.Ctp[1]:X08}:{data.Ctp[2]:X08}, " 
                              + $"maximum sample value = {vec.Max()} ");
            // Unsubscribing here means vectors arriving after this one are no longer printed.
            A1560.DataReceived -= A1560OnDataReceived;
            Console.WriteLine("Press any key to exit");
        }
    }
}
