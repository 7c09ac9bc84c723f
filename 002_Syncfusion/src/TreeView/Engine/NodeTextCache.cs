namespace Syncfusion.TreeView.Engine
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Provides caching for computed string values of node items to improve filtering performance.
    /// This cache prevents repeated reflection operations and string computation for the same node items.
    /// </summary>
    internal class NodeTextCache
    {
        #region Fields
        /// <summary>
        /// Keys hold strong references to items, so cached items stay alive until Clear or an
        /// overflow empties the cache.
        /// </summary>
        private readonly Dictionary<CacheKey, string> cache;

        /// <summary>
        /// Maximum number of items to keep in cache to prevent unbounded memory growth.
        /// </summary>
        private readonly int maxCacheSize;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the NodeTextCache class.
        /// </summary>
        /// <param name="maxCacheSize">Maximum number of cached entries. Default is 10,000.</param>
        public NodeTextCache(int maxCacheSize = 10000)
        {
            // Zero or negative sizes fall back to 10,000. The size is also the initial capacity,
            // so a large value reserves that much space up front.
            this.maxCacheSize = maxCacheSize > 0 ? maxCacheSize : 10000;
            this.cache = new Dictionary<CacheKey, string>(this.maxCacheSize);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of cached entries.
        /// </summary>
        public int Count => this.cache.Count;

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets or adds a computed string value for the specified key.
        /// </summary>
        /// <param name="item">The node item.</param>
        /// <param name="path">The property path.</param>
        /// <param name="culture">The culture information.</param>
        /// <param name="projector">Function to compute the string value if not cached.</param>
        /// <returns>The cached or computed string value.</returns>
        public string? GetOrAdd(object item, string path, CultureInfo culture, Func<string> projector)
        {
            // Nothing is cached for a null item or projector; a null path is a valid key.
            if (item == null || projector == null)
            {
                return null;
            }

            var key = new CacheKey(item, path, culture);

            // Try to get from cache first
            if (this.cache.TryGetValue(key, out var cachedValue))
            {
                return cachedValue;
            }

            // Cache miss - compute the value
            if (this.cache.Count >= this.maxCacheSize)
            {
                // Simple cache clearing strategy when max size reached
                Clear();
            }

            // Runs after any clear, so the new value is always stored, and a cache full at 10,000
            // entries drops to 1 here. If projector throws, nothing is stored; a null it returns
            // is cached and served on later hits.
            var computedValue = projector();
            this.cache[key] = computedValue;

            return computedValue;
        }

        /// <summary>
        /// Removes all cached entries.
        /// </summary>
        public void Clear()
        {
            try
            {
                this.cache.Clear();
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Private Classes

        /// <summary>
        /// Represents a cache key based on node item identity, path, and culture.
        /// </summary>
        private readonly struct CacheKey : IEquatable<CacheKey>
        {
            #region Fields
            private readonly object item;
            private readonly string path;
            private readonly string cultureName;
            #endregion

            #region Constructor

            /// <summary>
            /// Initializes a new instance of the CacheKey structure.
            /// </summary>
            /// <param name="item">The node item.</param>
            /// <param name="path">The property path.</param>
            /// <param name="culture">The culture information.</param>
            public CacheKey(object item, string path, CultureInfo culture)
            {
                this.item = item;
                this.path = path;
                // A null culture is keyed by an empty name, so GetHashCode never dereferences
                // null.
                this.cultureName = culture?.Name ?? string.Empty;
            }

            #endregion

            #region Operators

            public static bool operator ==(CacheKey left, CacheKey right)
            {
                return left.Equals(right);
            }

            public static bool operator !=(CacheKey left, CacheKey right)
            {
                return !left.Equals(right);
            }
            #endregion

            #region Equality

            /// <summary>
            /// Determines whether the specified CacheKey is equal to the current CacheKey.
            /// </summary>
            /// <param name="other">The CacheKey to compare with the current CacheKey.</param>
            /// <returns>True if the specified CacheKey is equal to the current CacheKey; otherwise, false.</returns>
            public bool Equals(CacheKey other)
            {
                // Item identity, not value equality: two equal objects get separate entries, and a
                // mutated item keeps its cached text until the cache is cleared.
                return ReferenceEquals(this.item, other.item) &&
                       string.Equals(this.path, other.path, StringComparison.Ordinal) &&
                       string.Equals(this.cultureName, other.cultureName, StringComparison.Ordinal);
            }

            /// <summary>
            /// Determines whether the specified object is equal to the current CacheKey.
            /// </summary>
            /// <param name="obj">The object to compare with the current CacheKey.</param>
            /// <returns>True if the specified object is equal to the current CacheKey; otherwise, false.</returns>
            public override bool Equals(object obj)
            {
                return obj is CacheKey other && Equals(other);
            }

            /// <summary>
            /// Serves as a hash function for the CacheKey type.
            /// </summary>
            /// <returns>A hash code for the current CacheKey.</returns>
            public override int GetHashCode()
            {
                // unchecked lets the multiply by 397 wrap instead of throwing in a checked build.
                unchecked
                {
                    // Identity hash, matching the ReferenceEquals in Equals; an item's own
                    // GetHashCode override is ignored.
                    var hashCode = System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this.item);
                    hashCode = (hashCode * 397) ^ (this.path?.GetHashCode() ?? 0);
                    hashCode = (hashCode * 397) ^ this.cultureName.GetHashCode();
                    return hashCode;
                }
            }

            #endregion
        }
        #endregion
    }
}
