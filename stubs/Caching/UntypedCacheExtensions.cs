// Stand-in for old ABP's untyped ICache.Get/GetAsync(key, factory without key), handing on to ABP 10's ICache.
using System;
using System.Threading.Tasks;

namespace Abp.Runtime.Caching
{
    public static class UntypedCacheExtensions
    {
        public static TValue Get<TKey, TValue>(this ICache cache, TKey key, Func<TValue> factory)
        {
            return (TValue)cache.Get(key.ToString(), k => factory());
        }

        public static async Task<TValue> GetAsync<TKey, TValue>(this ICache cache, TKey key, Func<Task<TValue>> factory)
        {
            return (TValue)await cache.GetAsync(key.ToString(), async k => (object)await factory());
        }
    }
}
