/*
 * Supplies the product license from a file in the cache directory, memoizing the raw bytes and the
 * parsed license under separate memory-cache keys. GetLicense returns the cached license or reads,
 * parses and caches it. Clear drops both entries, so the next call rereads the file.
 */
using System.IO;
using System.IO.Abstractions;

using Flex.Common.License;
using Flex.Common.Services.Abstractions;
using Flex.FileSpecification;

using Gurock.SmartInspect;

using Microsoft.Extensions.Caching.Memory;

namespace Flex.Common.Services;

internal class LicenseService : ILicenseService {
    public LicenseService(ISession<LicenseService> logger, IMemoryCache memoryCache, IDirectoryService directoryService) {
        this._logger          = logger;
        this._memoryCache     = memoryCache;
        this._directoryService = directoryService;
    }

    public void Clear() {
        _memoryCache.Remove("License/FULIC");
        _memoryCache.Remove("License/FULIC/Raw");
    }

    public byte[] RawBytes() => !_memoryCache.TryGetValue("License/FULIC/Raw", out byte[] license) ? AttemptToLoadFromFileCache() : license;

    public TLicense GetLicense<TLicense>() where TLicense: License.License, new() {
        if (_memoryCache.TryGetValue("License/FULIC", out TLicense license)) { return license; }

        byte[] bytes = AttemptToLoadFromFileCache();
        // A missing file, a read error and an empty file all yield default, and nothing is cached.
        if (bytes?.Any() != true) { return default; }

        var file        = new OOFile(bytes);
        license = new TLicense();

        // Only the Data stream of the OOFile wrapper is parsed into the new license.
        license.LoadFromStream(file.Data);
        _memoryCache.Set("License/FULIC", license);
        return license;
    }

    private byte[] AttemptToLoadFromFileCache() {
        try {
            var path = _directoryService.FileSystem.Path.Combine(_directoryService.CacheDirectory, "fulic.reports.dat");
            if (!_directoryService.FileSystem.File.Exists(path)) { return null; }

            byte[] license = _directoryService.FileSystem.File.SharedReadAllBytes(path, FileAccess.ReadWrite, FileShare.ReadWrite);

            // Empty reads are not cached, so a later call rereads the file.
            if (license is {Length: > 0}) {
                _memoryCache.Set("License/FULIC/Raw", license);
            }

            return license;
        } catch (Exception e) {
            _logger.LogException(e);
            return null;
        }
    }

    private readonly IMemoryCache      _memoryCache;
    private readonly ISession          _logger;
    private readonly IDirectoryService _directoryService;
}
