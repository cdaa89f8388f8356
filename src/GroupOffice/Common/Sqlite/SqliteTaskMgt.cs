/*
 * Runs queued SqliteTask objects one after another through a single shared instance. push enqueues
 * a task and starts it only when nothing is running. Each started task gets a completion handler
 * that calls startNext, which dequeues the following task or, when the queue is empty, marks the
 * manager idle. One lock guards both the queue and the active flag.
 */
using GroupOffice.Util;
using System.Collections.Generic;

namespace GroupOffice.Common.Sqlite
{
    class SqliteTaskMgt
    {
        private static SqliteTaskMgt Instance = null;

        private Queue<SqliteTask> mQueue = new Queue<SqliteTask>();


        private bool IsActivated = false;

        private readonly object _locker = new object();

        public static SqliteTaskMgt getInstance()
        {
            if (Instance == null)
            {
                Instance = new SqliteTaskMgt();
            }
            return Instance;
        }

        public void push(SqliteTask task)
        {
            if (Logger.isDebug())
            {
                Logger.writeDebug("SqliteTaskMgt/push() _locker=" + this._locker);
            }

            lock (this._locker)
            {
                mQueue.Enqueue(task);
                if (IsActivated == false)
                {
                    startNext();
                }

                if (Logger.isDebug())
                {
                    Logger.writeDebug("SqliteTaskMgt/push mQueue.Count is = " + mQueue.Count);
                }
            }
        }

        private void startNext()
        {
            if (Logger.isDebug())
            {
                Logger.writeDebug("SqliteTaskMgt/startNext() _locker=" + this._locker);
            }

            lock (this._locker)
            {
                if (mQueue.Count > 0)
                {
                    SqliteTask item = mQueue.Dequeue();
                    // Each dequeued task gets its own handler before run is called, and only that
                    // handler advances the queue; a task that never raises CompleteDelegate leaves
                    // IsActivated true and every later task waiting in mQueue.
                    item.CompleteDelegate += (obj) =>
                    {
                        startNext();
                    };

                    item.run();

                    IsActivated = true;
                }
                else
                {
                    IsActivated = false;
                }
            }
        }
    }
}
