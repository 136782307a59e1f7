/*
 * Creates and tracks temporary files under a random folder in the system temp directory, and
 * deletes them on Dispose unless they are marked to keep. The folder is created on the first read
 * of BasePath. GetTempFileName makes and registers files inside it, and AddFile registers any path
 * with a keep flag. _files maps each path, without regard to case, to its keep flag. Dispose
 * deletes each entry that is neither kept nor holds a kept entry beneath it, so a folder survives
 * when a file inside it is kept. Finalization deletes nothing.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Gurock.SmartInspect;

namespace Flex.Common.Temporary;

public class TemporaryFiles : ITemporaryFiles, ICollection, IDisposable
{
    private string _basePath;
    private readonly Hashtable _files;
    private readonly ISession<TemporaryFiles> _logger;
    private readonly IFileSystem _fileSystem;
    /// <summary>
    /// This value is OR-ed with 0x80070000 in EnsureTempPathCreated to form the only IOException
    /// HRESULT that triggers a retry with a new folder name.
    /// </summary>
    private const int ErrorFileExists = 80;
    private bool _disposed;

    public TemporaryFiles(ISession<TemporaryFiles> logger, IFileSystem fileSystem)
    {
        _logger = logger;
        _fileSystem = fileSystem;
        _files = new Hashtable(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Because TempDir is empty, GetTempPathName always falls back to the system temp path.
    /// </summary>
    public string TempDir => string.Empty;

    public string BasePath
    {
        get
        {
            EnsureTempPathCreated();

            return _basePath;
        }
    }

    /// <summary>
    /// The default keep flag for the base folder and for files added without an explicit flag. It
    /// is read when each entry is registered, so later changes don't affect existing entries.
    /// </summary>
    public bool KeepFiles { get; set; }

    /// <summary>
    /// A path that isn't registered counts as not kept.
    /// </summary>
    private bool KeepFile(string fileName)
    {
        var value = _files[fileName];

        if (value == null)
        {
            return false;
        }

        return (bool)value;
    }

    private void Delete()
    {
        try
        {
            if (_files == null || _files.Count <= 0)
            {
                return;
            }

            // The keys are copied first because entries are removed from _files inside the loop,
            // and a Hashtable can't be changed while it is being enumerated.
            var files = new string[_files.Count];

            _files.Keys.CopyTo(files, 0);

            foreach (var file in files.Reverse())
            {
                // For example, with folder D not kept and D\a.tmp kept, D\a.tmp is skipped as
                // kept, and D is skipped because ContainsKeptFile finds a kept file under it.
                if (!KeepFile(file) && !ContainsKeptFile(file))
                {
                    Delete(file);
                    _files.Remove(file);
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are logged, not thrown, so Dispose never fails; entries left unprocessed stay
            // on disk.
            _logger.LogException(ex);
        }
    }

    private bool ContainsKeptFile(string path)
    {
        // Trailing separators are trimmed so "x\a\" and "x\a" test the same.
        var root = _fileSystem.Path.GetFullPath(path).TrimEnd('\\', '/');

        foreach (DictionaryEntry entry in _files)
        {
            var other = _fileSystem.Path.GetFullPath((string)entry.Key);

            // The character after the prefix must be a separator, so a kept "x\ab" is not treated
            // as lying under "x\a".
            if ((bool)entry.Value && other.Length > root.Length &&
                other.StartsWith(root, StringComparison.OrdinalIgnoreCase) &&
                (other[root.Length] == '\\' || other[root.Length] == '/'))
            {
                return true;
            }
        }

        return false;
    }

    private void SafeDelete()
    {
        // On other operating systems Delete runs directly. On Windows it runs under
        // RunImpersonated with the current Windows identity's access token.
        if (EnvironmentInfo.OsInfo.IsNotWindows)
        {
            Delete();
            return;
        }

        var windowsIdentity = WindowsIdentity.GetCurrent();

        WindowsIdentity.RunImpersonated(windowsIdentity.AccessToken, Delete);
    }

    private void Delete(string fileName)
    {
        try
        {
            // GetAttributes throws for a missing path, and the catch blocks below swallow that and
            // any other error. Directories are deleted with their contents.
            var fileAttributes = _fileSystem.File.GetAttributes(fileName);

            if (fileAttributes.HasFlag(FileAttributes.Directory))
            {
                if (_fileSystem.Directory.Exists(fileName))
                {
                    _fileSystem.Directory.Delete(fileName, true);
                }
            }
            else
            {
                if (_fileSystem.File.Exists(fileName))
                {
                    _fileSystem.File.Delete(fileName);
                }
            }
        }
        catch (DirectoryNotFoundException)
        {
            // ignored
        }
        catch
        {
            // ignored
        }
    }

    private string GetTempPathName(string tempDir)
    {
        if (string.IsNullOrEmpty(tempDir))
        {
            tempDir = _fileSystem.Path.GetTempPath();
        }

        string fileName;

        // A random name has its extension stripped, so "abcd1234.xyz" becomes the folder name
        // "abcd1234".
        var temporaryFolder = _fileSystem.Path.GetFileNameWithoutExtension(_fileSystem.Path.GetRandomFileName());

        // The parts are always joined with a backslash, whatever the platform's separator.
        if (tempDir.EndsWith(@"\", StringComparison.Ordinal))
        {
            fileName = tempDir + temporaryFolder;
        }
        else
        {
            fileName = tempDir + @"\" + temporaryFolder;
        }

        return fileName;
    }

    private void CreateZeroByteFile(string filename)
    {
        if (string.IsNullOrEmpty(filename))
        {
            throw new ArgumentNullException(nameof(filename));
        }

        try
        {
            // An existing file is left as it is, and creation errors are only logged.
            if (_fileSystem.File.Exists(filename))
            {
                return;
            }

            // The stream from Create is disposed at once, so the new empty file is not held open.
            _fileSystem.File.Create(filename).Dispose();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }

    private void EnsureTemporaryFlag(string filename)
    {
        if (string.IsNullOrEmpty(filename))
        {
            throw new ArgumentNullException(nameof(filename));
        }

        try
        {
            // Missing paths, such as files registered with create set to false, and directories
            // are left without the flag.
            if (!_fileSystem.File.Exists(filename))
            {
                return;
            }

            var fileAttributes = _fileSystem.File.GetAttributes(filename);

            if (fileAttributes.HasFlag(FileAttributes.Directory))
            {
                return;
            }

            // Assigning Attributes in the initializer writes it to disk at once through System.IO,
            // replacing any other attributes with Temporary alone.
            var fileInfo = new FileInfo(filename)
            {
                Attributes = FileAttributes.Temporary
            };
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }

    private void EnsureTempPathCreated()
    {
        if (_basePath != null)
        {
            return;
        }

        string directory = null;

        var ready = false;

        // Each retry picks a new random folder name, for at most 5000 attempts. Any IOException
        // other than "file exists", or the last failed attempt, is rethrown.
        var attemptsLeft = 5000;

        do
        {
            try
            {
                _basePath = GetTempPathName(TempDir);
                directory = _fileSystem.Path.GetFullPath(_basePath);

                if (_fileSystem.Directory.Exists(directory))
                {
                    // A directory that already exists is adopted as the base path. Because the
                    // method returns before the Add below, that directory is not registered for
                    // deletion.
                    return;
                }

                _fileSystem.Directory.CreateDirectory(directory);

                ready = true;
            }
            catch (IOException ex)
            {
                attemptsLeft--;
                if (attemptsLeft == 0 || Marshal.GetHRForException(ex) != (unchecked((int)0x80070000) | ErrorFileExists))
                {
                    throw;
                }

                ready = false;
            }
        } while (!ready);

        // The new base folder is registered with the current KeepFiles value, so Dispose deletes
        // it unless it is kept or holds a kept file.
        _files.Add(directory, KeepFiles);
    }

    public string GetTempFileName(string fileExtension)
    {
        return GetTempFileName(fileExtension, KeepFiles);
    }

    public string GetTempFileName(string fileExtension, bool keepFile)
    {
        return GetTempFileName(fileExtension, keepFile, true);
    }

    /// <summary>
    /// A non-empty extension is required. The path is BasePath plus a random stem plus the
    /// extension, so "tmp" gives something like BasePath\abcd1234.tmp. create makes a zero-byte
    /// file right away.
    /// </summary>
    public string GetTempFileName(string fileExtension, bool keepFile, bool create)
    {
        if (string.IsNullOrEmpty(fileExtension))
        {
            throw new ArgumentNullException(nameof(fileExtension));
        }

        var path = _fileSystem.Path.Combine(BasePath, _fileSystem.Path.GetFileNameWithoutExtension(_fileSystem.Path.GetRandomFileName()) + "." + fileExtension);

        if (create)
        {
            CreateZeroByteFile(path);
        }

        AddFile(path, keepFile);

        return path;
    }

    public void AddFile(string fileName, bool keepFile)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            throw new ArgumentNullException(nameof(fileName));
        }

        // A path already registered, matched without regard to case, is ignored, so its first keep
        // flag wins.
        if (_files[fileName] != null)
        {
            return;
        }

        _files.Add(fileName, keepFile);

        EnsureTemporaryFlag(fileName);
    }

    public string GetTempFileName()
    {
        return GetTempFileName("tmp");
    }

    /// <inheritdoc />
    ~TemporaryFiles()
    {
        // Dispose(false) returns at once, so the finalizer never touches the disk.
        Dispose(false);
    }

    public void Dispose()
    {
        if (!_disposed)
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            // _disposed is set only after deletion, so later calls to Dispose do nothing.
            _disposed = true;
        }
    }

    /// <summary>
    /// Will delete all temporary files and dir when disposed unless requested to keep files.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        // Only an explicit Dispose deletes files; the finalizer path returns here.
        if (!disposing)
        {
            return;
        }

        SafeDelete();
    }

    public void CopyTo(Array array, int index)
    {
        // The collection members expose the registered paths only, not their keep flags.
        _files.Keys.CopyTo(array, index);
    }

    public int Count => _files.Count;

    public IEnumerator GetEnumerator()
    {
        return _files.Keys.GetEnumerator();
    }

    /// <summary>
    /// SyncRoot is null, so callers have no shared object to lock on for this collection.
    /// </summary>
    public object SyncRoot => null;

    public bool IsSynchronized => false;
}
