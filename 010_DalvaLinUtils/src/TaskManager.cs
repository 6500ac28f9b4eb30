/*
 * Runs functions as started tasks while keeping no more than ThreadCount of them in one list:
 * CreateTask adds tasks until the list is full, then blocks until one finishes and starts the new
 * task in its slot. Reset waits for and disposes every task, while Dispose disposes only finished
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DalvaLin.Utils
{
    public class TaskManager<T> : IDisposable
    {
        private readonly List<Task<T>> tasks;
        private int threadCount;

        public TaskManager( int threadCount )
        {
            ThreadCount = threadCount;
            // Capacity equals the limit, since the list never grows beyond it.
            tasks = new List<Task<T>>( ThreadCount );
        }

        public int ThreadCount {
            get {
                return threadCount;
            }
            private set {
                threadCount = value;
            }
        }

        public IEnumerable<Task<T>> Tasks {
            get {
                return tasks;
            }
        }

        public void Reset()
        {
            foreach ( Task<T> task in tasks ) {
                if ( !task.IsCompleted ) {
                    // Waits for unfinished tasks first, since a task can be disposed only once it
                    // has completed; a task's fault is left to whoever reads its result.
                    ( (IAsyncResult)task ).AsyncWaitHandle.WaitOne();
                }
                task.Dispose();
            }
            if ( tasks != null ) {
                tasks.Clear();
            }
        }

        public Task<T> CreateTask( Func<T> function )
        {
            if ( tasks.Count >= ThreadCount ) {
                // WaitAny gives the array index of a finished task, which matches its index in
                // tasks because Cast keeps the order.
                int n = Task.WaitAny( tasks.Cast<Task>().ToArray() );
                Task<T> compTask = tasks[n];
                tasks[n] = new Task<T>( function );

                tasks[n].Start();

                // With ThreadCount 2, the third call returns whichever of the first two tasks
                // finished, so the caller can read its result.
                return compTask;
            }
            Task<T> task = new Task<T>( function );
            this.tasks.Add( task );
            task.Start();
            // Null means no task has finished yet.
            return null;
        }

        #region IDisposable Members

        public void Dispose()
        {
            tasks.ForEach( t=>{
                if ( t.IsCompleted || t.IsFaulted ) {
                    t.Dispose();
                }
            } );
        }
        #endregion IDisposable Members

    }

}
