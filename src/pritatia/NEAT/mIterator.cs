/*
 * Wraps a single enumerator with a running index so callers can step through a collection with ++
 * and read Current and Index. Each instance keeps its own enumerator and index, so several can walk
 * different lists at the same time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace pritatia.NEAT {

    /// <summary>
    /// An iterator object that provides extended functionality when cycling through List collections in NEAT..
    /// </summary>
    public class mIterator<T> {

        private IEnumerator<T> iterator;
        private int index;

        public mIterator(IEnumerable<T> _enumerable)
        {
            this.iterator = _enumerable.GetEnumerator();
            this.index = 0;
        }

        public mIterator(List<T> _list)
        {
            this.iterator = _list.GetEnumerator();
            this.index = 0;
        }

        public void Reset() {

        }

        public T Current {
            get { return this.iterator.Current; }
        }

        public IEnumerator<T> Iterator {
            get { return this.iterator; }
            set { this.iterator = value; }
        }

        public int Index {
            get { return this.index; }
            set { this.index = value; }
        }

        /// <summary>
        /// A new iterator sits before the first element, so apply ++ once before reading Current.
        /// The result of MoveNext is not checked, so Index keeps counting after the end has been
        /// passed.
        /// </summary>
        public static mIterator<T> operator ++ (mIterator<T> mIter)
        {
            mIter.Iterator.MoveNext();
            mIter.Index++;

            return mIter;
        }
    }
}
