/*
 * Stores personnel photos: an uploaded image is moved into the photo directory under a name built
 * from personnel fields and recorded as a Photo row, which can later be read, updated, renumbered,
 * swapped or deleted. Methods that change data load the Personnel and Photos rows through the EF
 * context, change the tracked entities, call SaveChangesAsync, then write an audit entry and
 * return a StoreResult. Bit 0 of a photo's Flags marks the default photo, and MakePhotoDefault
 * clears it on all of a user's photos before setting it on one. Path lookups go through
 * GetPhotoSystemPathAsync, which returns null when no matching file is found.
 */
#nullable enable

using System.Linq.Expressions;
using System.Reflection;
using Gurock.SmartInspect;
using System.Net.Mime;
using AutoMapper;
using Flex.API.Helpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.Net.Http.Headers;
using System.IO.Abstractions;
using Flex.API.Stores.Abstraction;
using Flex.API.DataObjects;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.Stores;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using MediatR;
using Flex.Localization.Liquid;
using Photo = Flex.API.DataObjects.Photo;
using PhotoEntity = Flex.EntityFrameworkCore.Photo;

namespace Flex.API.Stores;

public class PhotoStore : IPhotoStore
{
    private readonly IMapper _mapper;
    private readonly DraravanFusionModel _context;
    private readonly IFileSystem _fileSystem;
    private readonly ISession<PhotoStore> _logger;
    private readonly IOperatorRightsStore _operatorRights;
    private readonly IFlexAudit _audit;
    private readonly ILiquidStringLocalizer _liquidLocalizer;
    private readonly IDirectoryService _directoryService;

    /// <summary>
    /// Matched case-insensitively in both GetPhotoSystemPathAsync and UpdateAsync, so ".jpg" and
    /// ".Jpg" both pass.
    /// </summary>
    private static readonly List<string> ValidExtensions = new()
    {
        ".BMP", ".JPG", ".JPEG", ".PNG", ".GIF", ".TIFF",
    };

    public PhotoStore(ISession<PhotoStore> logger, DraravanFusionModel context, IMapper mapper, IFileSystem fileSystem,
        IDirectoryService directoryService, IOperatorRightsStore operatorRights, IFlexAudit audit, 
        ILiquidStringLocalizer liquidLocalizer)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        _fileSystem = fileSystem;
        _directoryService = directoryService;
        _operatorRights = operatorRights;
        _logger.Level = Level.Message;
        _audit = audit;
        _liquidLocalizer = liquidLocalizer;
    }

    /// <summary>
    /// Turns one naming option into a text fragment using local time or personnel fields; Time is
    /// not zero-padded, so 9:05 gives "9hr5min". None and any unlisted option give null, which the
    /// caller drops.
    /// </summary>
    private string? BuildFilename(Personnel person, PhotoNameOption option)
    {
        var now = DateTime.Now;
        return option switch
        {
            PhotoNameOption.Date => $"{now.Month}M{now.Day}D{now.Year}Y",
            PhotoNameOption.EmployeeID => person.EmpID.ToString(),
            PhotoNameOption.FirstName => person.FirstName,
            PhotoNameOption.LastName => person.LastName,
            PhotoNameOption.Other => person.Other,
            PhotoNameOption.TenantId => person.TenantID.ToString(),
            PhotoNameOption.Time => $"{now.Hour}hr{now.Minute}min",
            PhotoNameOption.UserID => person.UserID.ToString(),
            PhotoNameOption.SSN => person.SSN,
            PhotoNameOption.None => null,
            _ => null
        };
    }

    /// <summary>
    /// Joins the fragments for the three configured options in order, skipping null or empty ones,
    /// with no separator. For example EmployeeID 42, LastName "Lee" and None with extension ".png"
    /// give "42Lee.png".
    /// </summary>
    private string BuildFilename(Personnel person, PhotoNameConfiguration photoNameConfig,
        string extension = ".jpg")
    {
        var parts = new List<string?>
        {
            BuildFilename(person, photoNameConfig.OptionOne),
            BuildFilename(person, photoNameConfig.OptionTwo),
            BuildFilename(person, photoNameConfig.OptionThree)
        };

        // Path.Combine with a single argument returns it unchanged; the joined string is the whole
        // filename.
        var filename = Path.Combine(string.Join("", parts.Where(p => !string.IsNullOrEmpty(p))));

        return Path.ChangeExtension(filename, extension);
    }
    
    private async Task<PhotoEntity> SaveAsync(string temporaryFile, Personnel personnel,
        IEnumerable<PhotoEntity> photos, ImageFormat format)
    {
        // Starting flags for the naming configuration, used unless the database setting below
        // supplies a nonzero value.
        var photoNameConfig = new PhotoNameConfiguration()
        {
            Flags = 328716u
        };

        // A missing setting row or a ValueSetting1 of zero keeps the starting flags.
        var photoNameSetting = await _context.DRARAVANSettings.FirstOrDefaultAsync(p => p.SettingName == "PhotoNameConfiguration"); 

        if (photoNameSetting != null && photoNameSetting.ValueSetting1 != 0)
        {
            photoNameConfig.Flags = (uint)photoNameSetting.ValueSetting1;
        }    //override flags if found in database

        var directoryPath = _directoryService.PhotoDirectory;
        
        // SafeFilename runs on the full combined path, after the directory has been added.
        var fileDestination = (_fileSystem.Path.Combine(directoryPath, BuildFilename(personnel, photoNameConfig, format.Extension))).SafeFilename();
        _logger.LogString("Target filename", fileDestination);
        // After the move the temporary file no longer exists at its original path.
        _fileSystem.File.Move(temporaryFile, fileDestination);

        // Clears the default bit on every existing photo so the new one can be the only default.
        foreach (var existing in photos)
        {
            var pFlags = new DRARAVANPhotoFlags(existing.Flags) { Default = false };
            existing.Flags = pFlags.ToInt();
        }

        // Starts from 3, then sets Default and Display and clears Signature, Biometric and Badge.
        var flags = new DRARAVANPhotoFlags(3) { Default = true, Display = true, Signature = false, Biometric = false, Badge = false };
        // PhotoIndex follows the existing count, so a user with two photos gets index 3 for the
        // new one.
        var result = new PhotoEntity
        {
            UserID = personnel.UserID,
            UniqueKey = Guid.NewGuid(),
            TenantID = 1,
            RightsMask = 0,
            Flags = flags.ToInt(),
            Description = _fileSystem.Path.GetFileNameWithoutExtension(fileDestination),
            PhotoName = _fileSystem.Path.GetFileName(fileDestination),
            PhotoIndex = photos.Count() + 1
        };

        // AddAsync only begins tracking the row; it is written when the caller calls
        // SaveChangesAsync.
        await _context.AddAsync(result);
        return result;
    }

    /// <summary>
    /// Returns null for a null photo, a name whose extension is not in ValidExtensions, or when no
    /// file is found. The stored name is tried as given first, then just its file name inside the
    /// photo directory.
    /// </summary>
    private string? GetPhotoSystemPathAsync(PhotoEntity? photo)
    {
        if (photo == null)
        {
            return null;
        }

        var photoName = photo.PhotoName;
        var directoryPath = _directoryService.PhotoDirectory;

        if (ValidExtensions.Exists(p => _fileSystem.Path.GetExtension(photoName).Equals(p, StringComparison.OrdinalIgnoreCase)))
        {
            if (_fileSystem.File.Exists(photoName))
            {
                return photoName;
            }

            photoName = _fileSystem.Path.Combine(directoryPath, _fileSystem.Path.GetFileName(photoName));
            if (_fileSystem.File.Exists(photoName))
            {
                return photoName;
            }
        }

        return null;
    }

    /// <summary>
    /// Other flag bits are kept; only the Default bit changes. If the new default is itself in the
    /// list, it is cleared in the loop and set again afterwards.
    /// </summary>
    private static void MakePhotoDefault(PhotoEntity newDefaultPhoto, IEnumerable<PhotoEntity> photos)
    {
        foreach (var photo in photos)
        {
            var flags = new DRARAVANPhotoFlags(photo.Flags) { Default = false };
            photo.Flags = flags.ToInt();
        }

        var defaultFlags = new DRARAVANPhotoFlags(newDefaultPhoto.Flags) { Default = true };
        newDefaultPhoto.Flags = defaultFlags.ToInt();
    }

    /// <summary>
    /// Checks if 2 arbitrary files are the same.
    /// Performs a simple byte-compare.
    /// </summary>
    /// <param name="file1">First file</param>
    /// <param name="file2">Second file</param>
    /// <returns>true if same</returns>
    private bool FileCompare(string file1, string file2)
    {
        // Check if these are the same file
        if (file1.Equals(file2, StringComparison.OrdinalIgnoreCase))
        {
            // Compares the path strings only; no file is opened.
            return true;
        }

        if (!_fileSystem.File.Exists(file1) || !_fileSystem.File.Exists(file2)) return false; // Inputs are wrong...

        using var fs1 = _fileSystem.File.OpenRead(file1);
        using var fs2 = _fileSystem.File.OpenRead(file2);
        // Files of different length are reported different without reading any bytes.
        if (fs1.Length != fs2.Length) return false; // Different file sizes

        int byte1, byte2;

        // Stops at the first differing byte or when both streams return -1 together at the end,
        // which can happen only because the lengths are equal.
        do
        {
            byte1 = fs1.ReadByte();
            byte2 = fs2.ReadByte();
        } while (byte1 == byte2 && byte1 != -1);

        // True only when the loop ended at the end of both files.
        return ((byte1 - byte2) == 0);
    }

    /// <summary>
    /// An unreadable image returns Failed before anything is moved; a missing personnel record
    /// throws ApplicationException.
    /// </summary>
    public async Task<StoreResult<Photo>> SaveAsync(string temporaryFile, int userId)
    {
        var result = new StoreResult<Photo>(StoreOperationResult.Success);
        var imageFormat = ImageHelper.GetImageFormat(_fileSystem, temporaryFile);

        if (imageFormat == null)
        {
            result.Message = _liquidLocalizer["Invalid image file."];
            result.Result = StoreOperationResult.Failed;
            return result;
        }

        var person = await _context.Personnel.FirstOrDefaultAsync(p => p.UserID == userId);
        if (person == null)
        {
            throw new ApplicationException(_liquidLocalizer["Record for Personnel user {0} could not be located.", userId]);
        }

        // Loaded before the new photo is added, so this list holds only the earlier photos and the
        // new index is their count plus one.
        var photos = await _context.Photos.Where(p => p.UserID == userId).ToListAsync();

        var photo = await SaveAsync(temporaryFile, person, photos, imageFormat.Value);

        // Tests bit 0 of the new photo's flags; when set, the earlier photos lose their default.
        if (photo.Flags.HasValue && (photo.Flags.Value & 0b00000001) != 0)
        {
            MakePhotoDefault(photo, photos);
        }

        result.ReturnValue = _mapper.Map<Photo>(photo);

        await _context.SaveChangesAsync();
        // Auditing runs after SaveChangesAsync, so only saved changes are audited.
        await _audit.AuditAsync(this, result, person.UserID, person.UniqueKey, MethodInfo.GetCurrentMethod()!);

        return result;
    }

    public async Task<int> GetPersonnelUserIdAsync(Guid personnelKey)
    {
        // FirstAsync throws InvalidOperationException when no personnel has the key, and callers
        // that use this method pass that on.
        return (await _context.Personnel.FirstAsync(p => p.UniqueKey == personnelKey)).UserID;
    }

    public async Task<string?> GetDefaultPathForUserAsync(int userId)
    {
        var photos = await _context.Photos.Where(p => p.UserID == userId).ToListAsync();
        // Takes the first photo with bit 0 set; with none, the result is null.
        var defaultPhoto = photos.FirstOrDefault(p => p.Flags.HasValue && (p.Flags.Value & 0b00000001) != 0);
        return GetPhotoSystemPathAsync(defaultPhoto);
    }

    public async Task<string?> GetPathForAsync(Guid uniqueKey)
    {
        var photo = await _context.Photos.FirstOrDefaultAsync(p => p.UniqueKey == uniqueKey);
        return GetPhotoSystemPathAsync(photo);
    }

    public async Task<string?> GetPathForAsync(Guid cardholderKey, int photoIndex)
    {
        var userIdAsInt = await GetPersonnelUserIdAsync(cardholderKey);
        var photo = await _context.Photos.FirstOrDefaultAsync(p => p.UserID == userIdAsInt && p.PhotoIndex == photoIndex);
        return GetPhotoSystemPathAsync(photo);
    }

    /// <summary>
    /// Numbers the user's photos 1 to n in the order the query returns them and leaves a single
    /// default. If photos A and B both have bit 0 set, MakePhotoDefault runs for A and then for B,
    /// so only B stays default.
    /// </summary>
    public async Task<StoreResult<IEnumerable<Photo>>> ReIndexAsync(Guid personnelKey)
    {
        var person = await _context.Personnel.FirstOrDefaultAsync(p => p.UniqueKey == personnelKey);
        var photos = await _context.Photos.Where(p => p.UserID == person!.UserID).ToListAsync();
        var index = 0;

        foreach (var photo in photos)
        {
            photo.PhotoIndex = ++index;

            if (photo.Flags.HasValue && (photo.Flags.Value & 0b00000001) != 0)
            {
                MakePhotoDefault(photo, photos);
            }
        }

        await _context.SaveChangesAsync();
        var result = new StoreResult<IEnumerable<Photo>>(StoreOperationResult.Success, _mapper.Map<IEnumerable<Photo>>(photos));
        await _audit.AuditAsync(this, result, person!.UserID, person.UniqueKey, MethodInfo.GetCurrentMethod()!);
            
        return result;
    }

    public async Task<StoreResult<Photo>> UpdateAsync(Guid uniqueKey, Photo photo)
    {
        // FirstAsync throws when no photo has the key.
        var existing = await _context.Photos.FirstAsync(p => p.UniqueKey == uniqueKey);

        if (photo.Description is not null)
        {
            existing.Description = photo.Description;
        }

        // The new flag state starts from the stored flags and takes each bit from the request
        // below.
        var flag = new DRARAVANPhotoFlags(existing.Flags);

        //general
        flag.Default = photo.Flags is not null && (photo.Flags & 0b00000001) != 0;
        // Each recognised bit is subtracted once it is read, so photo.Flags ends up holding only
        // bits that are not recognised. An incoming 13 becomes 12 here, 8 after Signature and 0
        // after Biometric.
        if (flag.Default) photo.Flags -= 1;

        //signature
        flag.Signature = photo.Flags is not null && (photo.Flags & 0b00000100) != 0;
        if (flag.Signature) photo.Flags -= 4;   //Bitmask

        //biometric
        flag.Biometric = photo.Flags is not null && (photo.Flags & 0b00001000) != 0;
        if (flag.Biometric) photo.Flags -= 8;   //Bitmask

        //badge
        flag.Badge = photo.Flags is not null && (photo.Flags & 0b00010000) != 0;
        if (flag.Badge) photo.Flags -= 16;  //Bitmask

        // The Default bit alone becomes 3, and only when no other bits remain. If Signature,
        // Biometric or Badge was also set, the later assignments overwrite this one, so the last
        // of them set wins.
        if (flag.Default && ((photo.Flags is null) || (photo.Flags == 0)))
            photo.Flags = 3;

        if (flag.Signature)
            photo.Flags = 4;

        if (flag.Biometric)
            photo.Flags = 8;

        if (flag.Badge)
            photo.Flags = 16;

        // The current file's path is resolved before the incoming path is compared against it.
        var path = await GetPathForAsync(uniqueKey);
        if (!string.IsNullOrEmpty(photo.Path))
        {
            var error = "";
            var filename = "";

            // When the files differ, the incoming file name is used. When they match, filename
            // stays empty, its extension is empty, and the request ends with the invalid-image
            // error below.
            if (!FileCompare(path!, photo.Path))
            {
                filename = _fileSystem.Path.GetFileName(photo.Path);
            }

            // Cleared so the returned Photo does not carry the submitted path.
            photo.Path = null;

            //validate extension
            var extension = Path.GetExtension(filename);

            //validate file and save
            if (ValidExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase))
            {
                //signature 
                existing.PhotoName = filename;

                //biometric
                existing.PhotoName = filename;

                //badge
                existing.PhotoName = filename;
            }
            else
            {
                error += "This doesn't appear to be a valid image file. ";
            }

            // A failed file check returns before any flag is written or saved.
            if (error.Length > 0)
            {
                return new StoreResult<Photo>(StoreOperationResult.Failed, photo, error);
            }
        }

        // Biometric is copied whether true or false. Badge, Signature and Default are only cleared
        // when false, so a true request leaves the stored bit as it was.
        existing.Flags = new DRARAVANPhotoFlags(existing.Flags) { Biometric = flag.Biometric }.ToInt();

        if (!flag.Badge)
        {
            existing.Flags = new DRARAVANPhotoFlags(existing.Flags) { Badge= flag.Badge}.ToInt();
        }

        if (!flag.Signature)
        {
            existing.Flags = new DRARAVANPhotoFlags(existing.Flags) { Signature = flag.Signature }.ToInt();
        }

        if (!flag.Default)
        {
            existing.Flags =  new DRARAVANPhotoFlags(existing.Flags) { Default = flag.Default }.ToInt();
        }

        // The owner is looked up for the audit entry written after a successful save.
        var person = await _context.Personnel.FirstOrDefaultAsync(p => p.UserID == existing.UserID);
        // These photos are looked up by existing.UserID, so the clearing of default flags applies
        // to the owner of the updated photo.
        var photos = await _context.Photos.Where(p => p.UserID == existing.UserID).ToListAsync();

        // This tests the rewritten photo.Flags and not the incoming one. A request carrying only
        // Signature (4) or Biometric (8) leaves bit 0 clear, while Default (3) sets it. A value of
        // -1 is excluded from this check.
        if ((photo.Flags != null && photo.Flags != -1) && (photo.Flags & 0b00000001) != 0)
        {
            MakePhotoDefault(existing, photos);
        }

        // SaveChangesAsync returns the number of rows written; zero is reported as Failed with the
        // localized message.
        var numberOfRows = await _context.SaveChangesAsync();

        var result = new StoreResult<Photo>(StoreOperationResult.Success);

        if (numberOfRows <= 0)
        {
            result.Result = StoreOperationResult.Failed;
            result.Message = _liquidLocalizer["No changes required/possible."];
        }
        else
        {
            // The caller gets its own Photo object back with the rewritten Flags, not a mapping of
            // the saved entity.
            result.ReturnValue = photo;

            await _audit.AuditAsync(this, result, person!.UserID, person.UniqueKey, MethodInfo.GetCurrentMethod()!);
        }
            
        return result;
    }

    /// <summary>
    /// Finds the owner's personnel key and delegates to the index-based overload, which removes the
    /// row and writes its own audit entry.
    /// </summary>
    public async Task<StoreResult<Photo>> DeleteAsync(Guid uniqueKey)
    {
        var photo = await _context.Photos.FirstOrDefaultAsync(a => a.UniqueKey == uniqueKey);

        if (photo == null)
        {
            return new StoreResult<Photo>(StoreOperationResult.NotFound);
        }

        // SingleOrDefaultAsync throws if more than one personnel row has this UserID.
        var personnelKey = await _context.Personnel.Where(d => d.UserID == photo.UserID).Select(d => d.UniqueKey).SingleOrDefaultAsync();
        var result = await DeleteAsync(personnelKey, photo.PhotoIndex);

        if (result == StoreOperationResult.Success)
        {
            // A second audit entry is written here in addition to the one from the delegated call.
            await _audit.AuditAsync(this, result, photo.UserID, personnelKey, MethodInfo.GetCurrentMethod()!);
        }
            

        return result;
    }

    /// <summary>
    /// Only the database row is removed; the image file is left in place and the other photos keep
    /// their indexes until ReIndexAsync runs.
    /// </summary>
    public async Task<StoreResult<Photo>> DeleteAsync(Guid personnelKey, int photoIndex)
    {
        var userIdAsInt = await GetPersonnelUserIdAsync(personnelKey);
        var photo = await _context.Photos.FirstOrDefaultAsync(p => p.UserID == userIdAsInt && p.PhotoIndex == photoIndex);
        if (photo == null)
        {
            return new StoreResult<Photo>(StoreOperationResult.NotFound);
        }

        _context.Remove(photo);
        await _context.SaveChangesAsync();

        var result = new StoreResult<Photo>(StoreOperationResult.Success);
        await _audit.AuditAsync(this, result, photo.UserID, personnelKey, MethodInfo.GetCurrentMethod()!);

        return result;
    }

    /// <summary>
    /// Swaps the indexes of two of a person's photos. If either index is not found, Failed is
    /// returned and nothing is saved. Passing the same index twice finds one photo and leaves its
    /// index unchanged.
    /// </summary>
    public async Task<StoreResult<IEnumerable<Photo>>> InterchangeIndexesAsync(Guid personnelKey, int primaryPhotoIndex,
        int secondaryPhotoIndex)
    {
        var person = await _context.Personnel.FirstOrDefaultAsync(p => p.UniqueKey == personnelKey);
        var photos = await _context.Photos.Where(p => p.UserID == person!.UserID).ToListAsync();
        var primaryPhoto = photos.FirstOrDefault(p => p.PhotoIndex == primaryPhotoIndex);
        var secondaryPhoto = photos.FirstOrDefault(p => p.PhotoIndex == secondaryPhotoIndex);

        if (primaryPhoto == null || secondaryPhoto == null)
        {
            return new StoreResult<IEnumerable<Photo>>(StoreOperationResult.Failed);
        }

        primaryPhoto.PhotoIndex = secondaryPhotoIndex;
        secondaryPhoto.PhotoIndex = primaryPhotoIndex;

        await _context.SaveChangesAsync();
        // The returned list is sorted by the new indexes.
        var result = new StoreResult<IEnumerable<Photo>>(StoreOperationResult.Success, _mapper.Map<IEnumerable<Photo>>(photos.OrderBy(p => p.PhotoIndex)));
        await _audit.AuditAsync(this, result, person!.UserID, person.UniqueKey, MethodInfo.GetCurrentMethod()!);

        return result;
    }
}
