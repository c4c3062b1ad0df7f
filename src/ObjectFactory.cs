using System.Collections.Generic;

namespace LansaLix
{
    /// <summary>
    /// A generic factory implementation.
    /// Stores constructor delegates in a map, keyed by some arbitrary key.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TGeneralProduct"></typeparam>
    public class ObjectFactory<TKey, TGeneralProduct>
    {
        protected delegate TGeneralProduct CreateDelegate();

        public int count
        {
            get
            {
                if (_mapProducts != null)
                {
                    return _mapProducts.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// Protected and writable, so derived types may replace it; the null checks cover a map set
        /// to null.
        /// </summary>
        protected Dictionary<TKey, CreateDelegate> _mapProducts = new Dictionary<TKey, CreateDelegate>();

        /// <summary>
        /// Generic using the general and a derived object type TSpecificProduct
        /// Allows mapping of delegates to create objects on a key
        /// </summary>
        /// <typeparam name="TSpecificProduct"></typeparam>
        /// <param name="key"></param>
        public void Register<TSpecificProduct>(TKey key) where TSpecificProduct : TGeneralProduct, new()
        {
            if (_mapProducts != null)
            {
                // Each call of this delegate runs new TSpecificProduct(), so Create returns a
                // fresh instance every time.
                CreateDelegate createDelegate = Creator<TSpecificProduct>;
                // Indexer assignment, so registering the same key twice keeps only the later type.
                _mapProducts[key] = createDelegate;
            }
        }

        /// <summary>
        /// Create an instance of object based on keyed look up in map
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public TGeneralProduct Create(TKey key)
        {
            if (_mapProducts != null)
            {
                CreateDelegate createDelegate;
                if (_mapProducts.TryGetValue(key, out createDelegate))
                {
                    return createDelegate();
                }
            }

            // An unknown key gives default, which is null for reference-type products.
            return default(TGeneralProduct);
        }

        /// <summary>
        /// Stop storing delegates
        /// </summary>
        public void Clear()
        {
            if (_mapProducts != null)
            {
                _mapProducts.Clear();
            }
        }

        /// <summary>
        /// Linear scan that returns the first key whose GetHashCode matches. With colliding hashes,
        /// which key is returned depends on dictionary enumeration order. Returns default when
        /// nothing matches.
        /// </summary>
        public TKey FindKeyByHashCode( int hashCode )
        {
            if ( _mapProducts != null )
            {
                foreach( var kvp in _mapProducts )
                {
                    TKey key = kvp.Key;
                    if ( key.GetHashCode() == hashCode )
                    {
                        key = kvp.Key;
                        return key;
                    }
                }
            }

            return default(TKey);
        }

        public bool ContainsKey(TKey key)
        {
            return _mapProducts.ContainsKey(key);
        }

        private TGeneralProduct Creator<TSpecificProduct>() where TSpecificProduct : TGeneralProduct, new()
        {
            return new TSpecificProduct();
        }
    }
}
