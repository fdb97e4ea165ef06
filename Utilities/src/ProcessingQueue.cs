/*
 * A single background thread drains a bounded FIFO of class instances and hands each one, in
 * arrival order, to OnProcessData subscribers. Producers on any thread call QueueData, which
 * enqueues under a shared lock and signals an auto-reset event; the loop waits on that event
 * whenever the queue is empty. DoWork starts the thread; Stop sets a flag, wakes the loop and
 * waits on a completion event that the loop's finally block sets. A handler exception is passed to
 * OnException and the loop carries on with the next item.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;


namespace Utilities
{
	public class ProcessingQueue<TEntity> : IDisposable
			where TEntity: class
	{
		#region Construction

		public ProcessingQueue(int queueCapacity)
			: this(queueCapacity, ThreadPriority.Normal, "Queue for type " + typeof(TEntity).ToString())
		{
		}

		public ProcessingQueue(int queueCapacity, ThreadPriority queueLoopPriority, string queueName)
		{
			_QueueName = queueName;
			_QueueLoopPriority = queueLoopPriority;
			// A capacity of zero or less means unbounded, so 0 or -5 becomes Int32.MaxValue.
			_DataQueueCapacity = queueCapacity > 0 ? queueCapacity : Int32.MaxValue;
			this.ProcessingWaitHandle = new AutoResetEvent(false);
		}

		public override string ToString()
		{
			return _QueueName;
		}

		#endregion

		#region Properties

		private ThreadPriority _QueueLoopPriority;

		private string _QueueName;

		private int _DataQueueCapacity = 1;

		public bool IsStarted
		{
			get;
			private set;
		}

		public bool IsFinished
		{
			get;
			private set;
		}

		/// <summary>
		/// Takes the same lock as the enqueue and dequeue paths, so the count it reads is never
		/// mid-update.
		/// </summary>
		public bool IsDataQueueFree
		{
			get
			{
				lock (DataProcessingLocker)
				{
					return (DataQueue.Count == 0);
				}
			}
		}

		/// <summary>
		/// Consulted only after Stop has set the flag and the queue is empty; a null delegate
		/// counts as agreeing to stop.
		/// </summary>
		[Obsolete]
		public Func<bool> IsStopping;

		#endregion

		#region Events

		public event Action OnStarted;

		public event Action<TEntity> OnProcessData;

		public event Action<Exception> OnException;

		public event Action<Object, RunWorkerCompletedEventArgs> OnFinished;

		public event Action OnDataQueueFree;

		protected virtual void RiseOnStarted()
		{
			IsFinished = false;
			IsStarted = true;
			if(OnStarted != null) OnStarted();
		}

		protected virtual void RiseOnException(Exception exception)
		{
			if(OnException!=null) OnException(exception);
		}

		private void RiseOnProcessData(TEntity data)
		{
			if(OnProcessData!=null) OnProcessData(data);
		}

		private void RiseOnDataQueueFree()
		{
			if(OnDataQueueFree!=null) OnDataQueueFree();
		}

		public event Action<Int32> OnDataQueued;
		#endregion

		#region DataQueue worker routines

		private AutoResetEvent _BWCompletedWaitHandler = new AutoResetEvent(true);

		protected EventWaitHandle ProcessingWaitHandle = new AutoResetEvent(false);

		private EventWaitHandle _QueueWaitHandler = new AutoResetEvent(true);

		private Object DataProcessingLocker = new Object();

		private Queue<TEntity> DataQueue = new Queue<TEntity>();

		private TEntity UnqueueData()
		{
			TEntity data;
			lock (DataProcessingLocker)
			{
				// An empty queue gives null, which the loop skips; this is why TEntity is limited
				// to classes.
				data = DataQueue.Count > 0 ? DataQueue.Dequeue() : null;
				if (DataQueue.Count < _DataQueueCapacity)
				{
					_QueueWaitHandler.Set();
				}
			}
			return data;
		}

		public Int32 MaxLoad
		{
			get;
			private set;
		}

		public void QueueData(TEntity data)
		{
			int queueLoad = 0;
			lock (DataProcessingLocker)
			{
				// Checked under the same lock as the enqueue, so concurrent callers cannot overfill it.
				// A full queue drops the item with a warning instead of blocking the caller.
				if(DataQueue.Count >= _DataQueueCapacity)
				{
					Trace.TraceWarning(_QueueName + ": enqueue is not allowed");
					return;
				}

				DataQueue.Enqueue(data);
				queueLoad = DataQueue.Count;
				this.MaxLoad = Math.Max(queueLoad, this.MaxLoad);
			}

			// Signalled after the lock is released. Several Sets before the loop waits collapse
			// into one wake-up, which is enough because the loop keeps dequeuing until the queue
			// is empty.
			ProcessingWaitHandle.Set();
			// Runs on the producer's thread with the count just after this enqueue.
			if (OnDataQueued != null) OnDataQueued(queueLoad);
		}

		public void ClearQueue()
		{
			try
			{
				lock (DataProcessingLocker)
				{
					if (DataQueue != null)
					{
						DataQueue.Clear();
						// The lock is re-entrant, so this nested check succeeds, and the handler
						// runs on the caller's thread while the lock is held.
						if (IsDataQueueFree) RiseOnDataQueueFree();
					}
				}
			}
			catch (Exception ex)
			{
				RiseOnException(ex);
			}
		}

		#endregion

		#region Working thread

		Thread WorkingThread;
		private bool _IsThreadShouldBeStopped;

		/// <summary>
		/// Роутина рабочего элемента (цикл обработки DataQueue)
		/// </summary>
		private void DataProcessingLoop()
		{
			var initialPriority = Thread.CurrentThread.Priority;
			try
			{
				_BWCompletedWaitHandler.Reset();
				Thread.CurrentThread.Priority = _QueueLoopPriority;
				TEntity data = null;

				while (!DataProcessingIsStopping())
				{
					{ // цикл обработки очереди данных
						try
						{
							data = UnqueueData();
							if (data != null)
							{ // что-то делаем с данными
								RiseOnProcessData(data);
							}

							// If QueueData signals between this emptiness check and WaitOne, the
							// event stays set and the wait returns at once, so no item is
							// stranded.
							if (IsDataQueueFree
									&& !DataProcessingIsStopping()) // вызов события DataQueueFree
							{
								RiseOnDataQueueFree();
								// засыпаем, если в очереди нет эл-тов
								this.ProcessingWaitHandle.WaitOne();
							}
						}
						catch (Exception ex)
						{
							RiseOnException(ex);
						}
					}
				}
				Trace.WriteLine(_QueueName + ": loop ended");
			}
			catch (Exception ex)
			{
				RiseOnException(ex);
			}
			finally
			{
				// Runs even after an exception so that Stop's wait on the completion event is
				// released.
				ProcessingWorker_RunWorkerCompleted(this, new RunWorkerCompletedEventArgs(null, null, false));
				Thread.CurrentThread.Priority = initialPriority;
			}
		}

		public void DoWork()
		{
			// A repeat call starts no second thread but still raises OnStarted again.
			if(this.WorkingThread == null)
			{
				_IsThreadShouldBeStopped = false;
				this.WorkingThread = new Thread(this.DataProcessingLoop);
				this.WorkingThread.Start();
			}
			RiseOnStarted();
		}

		public void Stop()
		{
			if(this.WorkingThread != null)
			{
				// The flag is set before the wake-up so the loop sees it when it rechecks its
				// condition.
				_IsThreadShouldBeStopped = true;
				this.ProcessingWaitHandle.Set();
				_BWCompletedWaitHandler.WaitOne();
				// Clearing the thread lets a later DoWork start a fresh loop.
				this.WorkingThread = null;
			}
		}

		private void ProcessingWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			_BWCompletedWaitHandler.Set();
			Trace.WriteLine(string.Format("{0}: max processing queue load was {1} entities", _QueueName, this.MaxLoad));
			IsStarted = false;
			IsFinished = true;
			if(OnFinished!=null) OnFinished(sender, e);
		}

		/// <summary>
		/// Метод должен возвращать истину, если DataProcessingLoop нужно остановить
		/// </summary>
		private bool DataProcessingIsStopping()
		{
			// Stopping needs all three conditions. For example, with the flag set and 3 items
			// still queued this returns false, so those items are processed first.
			return _IsThreadShouldBeStopped
						&& IsDataQueueFree
						&& (IsStopping == null || IsStopping());
		}

		#endregion

		#region IDisposable members

		/// <summary>
		/// Blocks like Stop until the loop has drained the queue and exited.
		/// </summary>
		public void Dispose()
		{
			Stop();
		}

		#endregion

	}// class ProcessingQueue
}
