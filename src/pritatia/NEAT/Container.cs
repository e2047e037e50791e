/*
 * A serializable generic type limited to reference types, with only an empty constructor.
 */
using System;

namespace pritatia.NEAT
{
    [Serializable]
    public class Container<T> where T : class
    {
        public Container()
        {
            
        }
    }
}
