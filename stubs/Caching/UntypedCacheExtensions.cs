// Stand-in for old ABP's untyped ICache.Get/GetAsync(key, factory without key), handing on to ABP 10's ICache.
using System;
using System.Threading.Tasks;

namespace Abp.Runtime.Caching
{
    /// <summary>
    /// The factory runs outside ABP 10's one SemaphoreSlim per cache: old ABP's Get locked re-entrantly, and factories
    /// here read the same cache again (PD inside CPD, XML inside XML_NODE), which under that semaphore waits for ever.
    /// A null result is not stored, as in ABP.
    /// </summary>
    public static class UntypedCacheExtensions
    {
        public static TValue Get<TKey, TValue>(this ICache cache, TKey key, Func<TValue> factory)
        {
            if (cache.TryGetValue(key.ToString(), out var value))
            {
                return (TValue)value;
            }
            var created = factory();
            if (created != null)
            {
                cache.Set(key.ToString(), created);
            }
            return created;
        }

        public static async Task<TValue> GetAsync<TKey, TValue>(this ICache cache, TKey key, Func<Task<TValue>> factory)
        {
            var cached = await cache.TryGetValueAsync(key.ToString());
            if (cached.HasValue)
            {
                return (TValue)cached.Value;
            }
            var created = await factory();
            if (created != null)
            {
                await cache.SetAsync(key.ToString(), created);
            }
            return created;
        }
    }
}
