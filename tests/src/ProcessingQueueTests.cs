/*
 * Checks that ProcessingQueue hands queued items, in order, to OnProcessData on a worker thread
 * started by DoWork, and that Stop returns only after the queue has been worked off. The second
 * test uses two semaphores to hold the worker inside the handler, so the queue's length is known
 * exactly when its capacity is reached and when ClearQueue runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Utilities;
using Xunit;

namespace Tests
{
    public class ProcessingQueueTests
    {
        [Fact]
        public void ProcessesInOrderOnItsWorkerThreadAndStopFinishesTheQueue()
        {
            var processed = new List<string>();
            var threads = new HashSet<int>();
            var queue = new ProcessingQueue<string>(0);
            queue.OnProcessData += item => { processed.Add(item); threads.Add(Environment.CurrentManagedThreadId); };
            queue.DoWork();
            var items = Enumerable.Range(0, 100).Select(i => i.ToString()).ToList();
            foreach (var item in items) queue.QueueData(item);
            queue.Stop();

            // With a limit of 0, all 100 items must arrive, so this test treats 0 as no limit.
            Assert.Equal(items, processed);
            Assert.DoesNotContain(Environment.CurrentManagedThreadId, threads);
        }

        [Fact]
        public void DropsWhatComesWhenFullAndClearQueueEmptiesIt()
        {
            var entered = new SemaphoreSlim(0);
            var gate = new SemaphoreSlim(0);
            var processed = new List<string>();
            var queue = new ProcessingQueue<string>(2);
            queue.OnProcessData += item => { entered.Release(); gate.Wait(); processed.Add(item); };
            queue.DoWork();

            queue.QueueData("a");
            // Wait until the worker has taken "a" and is blocked on the gate; "b" and "c" then
            // fill the capacity of 2, and "dropped" must be discarded.
            entered.Wait();
            queue.QueueData("b");
            queue.QueueData("c");
            queue.QueueData("dropped");
            gate.Release(3);
            // Three gate permits let "a", "b" and "c" through; waiting for two more entries
            // ensures the queue is empty before "e".
            for (var i = 0; i < 2; i++) entered.Wait();

            queue.QueueData("e");
            entered.Wait();
            queue.QueueData("cleared");
            // The worker is blocked in "e", so only "cleared" is waiting and gets removed.
            queue.ClearQueue();
            gate.Release();
            queue.Stop();

            Assert.Equal(new[] { "a", "b", "c", "e" }, processed);
        }
    }
}
