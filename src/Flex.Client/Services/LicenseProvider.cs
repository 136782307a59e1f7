/*
 * Downloads license data for a given license type and caches it in memory. The blank instance's
 * signature is used both as the cache key and as the download path. The response is either a
 * container that starts with the signature bytes or the raw license stream. A loaded license is
 * cached with a 30-minute sliding expiration, while failures return null and are not cached.
 */
using Flex.Common.License;
using Flex.FileSpecification;

namespace Flex.Client.Services;

public class LicenseProvider : ILicenseProvider
{
    private readonly HttpClient _httpClient;
    private readonly IMemoryCache _memoryCache;
    private readonly ILogger _logger;

    public LicenseProvider(HttpClient httpClient, IMemoryCache memoryCache, ILogger<LicenseProvider> logger)
    {
        _httpClient = httpClient;
        _memoryCache = memoryCache;
        _logger = logger;
    }

    public async Task<TLicense?> Retrieve<TLicense>() where TLicense : global::Flex.Common.License.License, new()
    {
        // The new instance supplies the signature and, on success, is the object that gets loaded
        // and cached.
        TLicense license = new TLicense();
        string signature = license.Signature();
        string key = "License/" + signature;

        if (_memoryCache.TryGetValue(key, out TLicense? cached))
        {
            return cached;
        }
        else
        {
            try
            {
                byte[] data = await _httpClient.GetByteArrayAsync("/license/" + signature);
                byte[] check = System.Text.Encoding.ASCII.GetBytes(signature);
                // The response counts as a wrapped container only if its first bytes equal the
                // ASCII signature; for a signature "ABC", those would be the bytes 65, 66 and 67.
                if (data.Take(check.Length).SequenceEqual(check))
                {
                    OOFile file = new OOFile(new MemoryStream(data));
                    if(file.Signature == signature)
                    {
                        license.LoadFromStream(file.Data);
                    }
                    else
                    {
                        // A container whose signature differs returns null without caching, so the
                        // next call downloads again.
                        return null;
                    }
                }
                else
                {
                    license.LoadFromStream(new MemoryStream(data));
                }

                // Set returns the stored license, and each cache hit pushes the 30-minute expiry
                // forward.
                return _memoryCache.Set(key, license, new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromMinutes(30)));
            }
            catch (Exception exception)
            {
                // Download and load errors of any kind end here: they are logged, null is returned
                // and nothing is cached.
                _logger.LogError(exception, "Unable to retrieve license information");
                return null;
            }
        }
    }
}
