/*
 * Wraps a single enumerator with a running index so callers can step through a collection with ++
 * and read Current and Index. The enumerator and the index are static fields, so every mIterator
 * of the same T shares them. Constructing any new instance replaces the enumerator and sets the
 * index back to 0 for all of them.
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

        private static IEnumerator<T> iterator;
        private static int index;

        public mIterator(IEnumerable<T> _enumerable)
        {
            mIterator<T>.iterator = _enumerable.GetEnumerator();
            mIterator<T>.index = 0;
        }

        public mIterator(List<T> _list)
        {
            mIterator<T>.iterator = _list.GetEnumerator();
            mIterator<T>.index = 0;
        }

        public void Reset() {

        }

        public T Current {
            get { return mIterator<T>.iterator.Current; }
        }

        public IEnumerator<T> Iterator {
            get { return mIterator<T>.iterator; }
            set { mIterator<T>.iterator = value; }
        }

        public int Index {
            get { return mIterator<T>.index; }
            set { mIterator<T>.index = value; }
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
