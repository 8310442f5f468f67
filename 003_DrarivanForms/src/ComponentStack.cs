using System.Threading;
using System.Collections.Concurrent;
using System.Collections;
using System.Collections.Generic;

namespace Drarivan.Forms
{
    /// <summary>
    /// Implements a lock free stack class which is thread safe. This is to be a replacement for
    /// the ownership model for our Component Manager
    /// </summary>
    internal class ComponentStack<T> : IEnumerable<T> 
    {
       /// <summary>
       /// A component pool: Pop takes a free instance and Push returns it.
       /// </summary>
       readonly ConcurrentStack<T> internalStack = new ConcurrentStack<T>();

       /// <summary>
       /// We mimic the java behaviour here of yielding until we get a value.
       /// This is an alternative to the lock convoy. 
       /// </summary>
      public T Pop() 
      {
         T retVal;
         // Pop spins with Thread.Yield until an instance is pushed back, so popping with none ever
         // returned never ends.
         while (!internalStack.TryPop(out retVal))
           Thread.Yield();
         return retVal;
      }

      public void Push(T value)
      {
         internalStack.Push(value);
      }

      /// <summary>
      /// Enumerates a snapshot and never removes items, so it sees only instances currently free in
      /// the pool.
      /// </summary>
      public IEnumerator<T> GetEnumerator()
      {
         return internalStack.GetEnumerator();
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return internalStack.GetEnumerator();
      }
    }
}
