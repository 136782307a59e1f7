/*
 * Serves badge templates kept as .bdg files in the directory service's templates directory, going
 * through its abstract file system. It lists template names, optionally only those usable server
 * side, and builds a zip package for a single template. GetTemplate calls TemplatePackage, which
 * first uses IsInsideDirectory to check the template path. It then rewrites each image reference
 * to a random name and adds the image bytes and the rewritten Template.bdg to the zip.
 * UpdateLastPrinted works only on the database context, stamping a keycard and its linked
 * personnel record.
 */
using System.IO.Abstractions;
using System.Reflection;
using Gurock.SmartInspect;
using Flex.API.Extensions;
using Flex.API.Stores.Abstraction;
using Flex.Authorization;
using Flex.Common.Services.Abstractions;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Flex.Localization.Liquid;
using Ionic.Zip;

namespace Flex.API.Stores;

public class BadgeTemplateStore : IBadgeTemplateStore
{
    // ------------------------- Fields ------------------------- //
    private readonly DraravanFusionModel _context;
    private readonly ISession<BadgeTemplateStore> _logger;
    private readonly IOperatorRightsStore _operatorRights;
    private readonly ILiquidStringLocalizer _liquidLocalizer;
    private readonly IDirectoryService _directoryService;

    // ------------------------ Constuctor ---------------------- //
    public BadgeTemplateStore(ISession<BadgeTemplateStore> logger,
        DraravanFusionModel context,
        IDirectoryService directoryService,
        IOperatorRightsStore operatorRights,
        ILiquidStringLocalizer liquidLocalizer)
    {
        _logger = logger;
        _context = context;
        _directoryService = directoryService;
        _operatorRights = operatorRights;
        // The instance logger is raised to Message level here, while TemplatePackage logs through
        // the static SiAuto.Main session instead.
        _logger.Level = Level.Message;
        _liquidLocalizer = liquidLocalizer;
    }
    // ------------------- Public Methods ------------------- //
    public async Task<string[]> AvailableTemplates(bool serverSide)
    {
        var templatesDirectory = _directoryService.TemplatesDirectory;
        if (!_directoryService.FileSystem.Directory.Exists(templatesDirectory))
        {
            // A missing templates directory yields null rather than an empty array.
            return null;
        }
        // When serverSide is false the predicate keeps every .bdg file; when true it keeps only
        // files that ServerSideCompatible accepts.
        var files = await _directoryService
            .FileSystem
            .Directory
            .GetFiles(templatesDirectory, "*.bdg")
            .Where(async p => !(serverSide && !await ServerSideCompatible(p)));

        // Names are returned without folder or extension and sorted, so a file such as
        // Templates\Visitor.bdg is listed as Visitor.
        return files
            .Select(file => _directoryService.FileSystem.Path.GetFileNameWithoutExtension(file))
            .OrderBy(p => p)
            .ToArray();
    }

    private async Task<bool> ServerSideCompatible(string filename)
    {
        var content = await _directoryService.FileSystem.File.ReadAllTextAsync(filename);
        // The match needs the exact CRLF sequence, so a template saved with bare LF line endings
        // is not caught by this check.
        return !(content.Contains("[ProxCard]\r\nEnabled=1"));
    }

    private async Task<byte[]> TemplatePackage(string templateName)
    {
        SiAuto.Main.LogString(Level.Debug, "templateName", templateName);

        try
        {
            var templatesDirectory = _directoryService.TemplatesDirectory;
            var templatePath = _directoryService.FileSystem.Path.Combine(templatesDirectory, $"{templateName}.bdg");
            // A name such as ..\other would combine to a path outside the templates directory; it
            // gets the same null as a missing file, which GetTemplate reports as NotFound.
            if (!IsInsideDirectory(templatesDirectory, templatePath))
            {
                SiAuto.Main.LogString(Level.Debug, "Template not found", templatePath);
                return null;
            }
            if (!_directoryService.FileSystem.File.Exists(templatePath))
            {
                SiAuto.Main.LogString(Level.Debug, "Template not found", templatePath);
                return null;
            }

            using var zip = new ZipFile();
            // Add images directly into the zip root folder
            var templateContents = await _directoryService.FileSystem.File.ReadAllLinesAsync(templatePath);
            for (var i = 0; i < templateContents.Length; i++)
            {
                var line = templateContents[i];
                if (line.StartsWith("Filename="))
                {
                    // The remainder of the line is used as the image path as it stands, whether
                    // absolute or relative to the process's working directory.
                    var path = line.Replace("Filename=", string.Empty);
                    if (string.IsNullOrEmpty(path))
                    {
                        continue;
                    }

                    // If this file does not exist, as may be the case for saved templates being edited in a new environment,
                    // replace with a generic image and print successfully but do not break the dialog trying to
                    // print with an image that does not exist.
                    if (!_directoryService.FileSystem.File.Exists(path))
                    {
                        // A fallback image from the assembly's embedded resources takes the
                        // missing file's place, under a fresh random .png name.
                        await using var errorImageStream = Assembly.GetExecutingAssembly().GetEmbeddedResourceStream(@"resources.error_image.png");
                        var errorImageName = _directoryService.FileSystem.Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".png";
                        templateContents[i] = "Filename=%%PATH%%" + errorImageName;
                        zip.AddEntry(errorImageName, GetBytesFromStream(errorImageStream));
                        continue;
                    }

                    // A random base name keeps the zip entries distinct from each other and from
                    // Template.bdg. For example, Filename=C:\img\logo.jpg becomes
                    // Filename=%%PATH%%k3j2a1b0.jpg, and the zip gets a root entry k3j2a1b0.jpg.
                    var filename = _directoryService.FileSystem.Path.GetFileNameWithoutExtension(_directoryService.FileSystem.Path.GetRandomFileName()) + _directoryService.FileSystem.Path.GetExtension(path);

                    templateContents[i] = "Filename=%%PATH%%" + filename;
                    await using var imageFileStream = _directoryService.FileSystem.File.Open(path, FileMode.Open, System.IO.FileAccess.Read, FileShare.Read);

                    zip.AddEntry(filename, GetBytesFromStream(imageFileStream));
                    continue;
                }
            }

            await using var bdgFileStream = new MemoryStream();
            await using (var writer = new StreamWriter(bdgFileStream))
            {
                foreach (var line in templateContents)
                {
                    await writer.WriteLineAsync(line);
                }
                await writer.FlushAsync();
                // The stream is rewound so the zip entry reads the rewritten template from its
                // start.
                bdgFileStream.Seek(0, SeekOrigin.Begin);
                zip.AddEntry("Template.bdg", bdgFileStream);

                var stream = new MemoryStream();
                // Save runs inside the writer's block because disposing the writer also disposes
                // bdgFileStream, which the Template.bdg entry still refers to.
                zip.Save(stream);
                stream.Seek(0, SeekOrigin.Begin);
                return stream.ToArray();
            }
        }
        catch (Exception e)
        {
            // Any failure is logged and rethrown, so GetTemplate and its callers still see the
            // exception.
            SiAuto.Main.LogException(e);
            throw;
        }
    }
    public async Task<StoreResult<byte[]>> GetTemplate(string templateName)
    {
        _logger.LogString(Level.Message, nameof(templateName), templateName);
        var packageBytes = await TemplatePackage(templateName);
        // Both a null package and an empty package give NotFound.
        if (packageBytes == null || packageBytes.Length == 0)
        {
            return new StoreResult<byte[]>(StoreOperationResult.NotFound, packageBytes);
        }

        return new StoreResult<byte[]>(StoreOperationResult.Ok, packageBytes);
    }

    private bool IsInsideDirectory(string baseDirectory, string path)
    {
        var fsPath = _directoryService.FileSystem.Path;
        // An empty base falls back to the current directory. A separator is appended so that
        // C:\Templates does not accept C:\TemplatesOld\a.bdg. The prefix test is ordinal and so
        // case-sensitive.
        var fullBase = fsPath.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
        if (!fullBase.EndsWith(Path.DirectorySeparatorChar) && !fullBase.EndsWith(Path.AltDirectorySeparatorChar))
        {
            fullBase += Path.DirectorySeparatorChar;
        }
        var fullPath = fsPath.GetFullPath(path);
        return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
    }

    internal static byte[] GetBytesFromStream(Stream stream)
    {
        // Reading starts at the beginning whatever the stream's current position, so the stream
        // must support Seek and Length.
        stream.Seek(0, SeekOrigin.Begin);
        var bytes = new byte[stream.Length];
        stream.Read(bytes, 0, bytes.Length);
        return bytes;
    }

    /// <summary>
    /// Records that the credential's badge was printed, and with which template; a credential that
    /// does not exist is NotFound.
    /// </summary>
    public async Task<StoreResult<bool>> UpdateLastPrinted(Guid credentialKey, DateTime lastPrinted, string templateName)
    {
        // Personnel is loaded with the keycard so the template name can be stored on the linked
        // person in the same save.
        var keycard = await _context.Keycards.Include(p => p.Personnel).FirstOrDefaultAsync(p => p.UniqueKey == credentialKey);
        if (keycard == null)
            return new StoreResult<bool>(StoreOperationResult.NotFound, false, credentialKey.ToString());

        keycard.LastPrintDate = lastPrinted;
        // The operator name comes from the rights store, not from the caller.
        keycard.LastOperator = _operatorRights.Username;
        if (keycard.Personnel != null)
            keycard.Personnel.LastBadgeTemplate = templateName;

        // One SaveChangesAsync call writes both the keycard and the personnel changes.
        await _context.SaveChangesAsync();
        return new StoreResult<bool>(StoreOperationResult.Ok, true);
    }
}
