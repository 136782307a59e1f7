/*
 * Maps the size label stored in the database to a Size value and keeps it in the shared memory
 * cache for 24 hours under the key "DatabaseSize". The label is matched without regard to case. A
 * null or empty label returns Size.Small before anything is cached, so the next call queries the
 * database again.
 */
using System;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Size = Flex.Common.Services.Abstractions.IDatabaseSize.Size;

namespace Flex.Common.Services;

public class DatabaseSize : IDatabaseSize
{
    private readonly DraravanFusionModel _context;

    private readonly IMemoryCache _memoryCache;

    public DatabaseSize(DraravanFusionModel context, IMemoryCache memoryCache)
    {
        _context = context;
        _memoryCache = memoryCache;
    }

    public Size RetrieveSize()
    {
        //Lets check the memory cache to see if we have this value
        if (_memoryCache.TryGetValue("DatabaseSize", out Size size))
        {
            return size;
        }

        // The database is read only on a cache miss; a cached value returns above without touching
        // _context.
        var dbSize = _context.FlexV2DatabaseSize();

        if (string.IsNullOrEmpty(dbSize))
        {
            return Size.Small;
        }

        // Lower-casing the label lets "Large", "LARGE" and "large" all map to Size.Large.
        switch (dbSize.ToLower())
        {
            case "small":
                size = Size.Small;
                break;
            case "medium":
                size = Size.Medium;
                break;
            case "large":
                size = Size.Large;
                break;
            case "extralarge":
                size = Size.ExtraLarge;
                break;
        }

        // The expiry is absolute, 24 hours after this call, and applies to every consumer of the
        // same IMemoryCache.
        _memoryCache.Set("DatabaseSize", size, TimeSpan.FromHours(24));

        return size;
    }
}
