/*
 * Supplies small extension helpers on strings, used by the license classes, for paths,
 * directories, GUIDs and encodings. Most of them wrap a single framework call. The directory and
 * path helpers turn failures into false or an empty string instead of letting exceptions escape.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
namespace Flex.Common.License
{
    internal static class StringExtension
    {
        internal static byte[] GetBytes(this string self)
        {
            // The text is upper-cased before encoding, so "ab" and "AB" give the same bytes.
            return Encoding.UTF8.GetBytes(self.ToUpper());
        }

        internal static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        internal static bool IsNotEmpty(this string value)
        {
            return !IsEmpty(value);
        }

        internal static string Reverse(this string self)
        {
            // Reverses UTF-16 code units one by one, so a surrogate pair ends up in the wrong
            // order.
            return new string(self.ToCharArray().Reverse().ToArray());
        }

        internal static Guid ToGuid(this string self)
        {
            // The Guid constructor throws when the text is not in a GUID format.
            return new Guid(self);
        }

        internal static bool CreateDirectory(this string self)
        {
            try
            {
                if (!Directory.Exists(self))
                {
                    Directory.CreateDirectory(self);
                }

                // Also returns true when the directory already existed.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static bool CreateDirectory(this string self, string change)
        {
            var create = CreateDirectory(self);

            // The fixed timestamps are applied only for the "a" marker after success. A failure
            // while setting them is ignored, and the result still reports success.
            if (create && change == "a")
            {
                try
                {
                    Directory.SetCreationTime(self, new DateTime(2009, 12, 31, 11, 19, 23));
                    Directory.SetLastWriteTime(self, new DateTime(2009, 12, 31, 11, 19, 23));
                }
                catch
                {
                }
            }

            return create;
        }

        internal static string NewGuid()
        {
            // The "B" format wraps the GUID in braces.
            return Guid.NewGuid().ToString("B");
        }

        internal static DateTime Now(this string self)
        {
            // Ignores the string it is called on and returns the local time.
            return DateTime.Now;
        }

        internal static string CommonAppData()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }

        internal static string Combine(this string self, string value)
        {
            return Path.Combine(self, value);
        }

        internal static byte[] FromBase64String(this string self)
        {
            return Convert.FromBase64String(self);
        }

        internal static string GetParent(this string self)
        {
            try
            {
                // A null path or a malformed one comes back as an empty string, which callers
                // treat as having no parent.
                return Directory.GetParent(self).FullName;
            }
            catch (ArgumentNullException)
            {
            }
            catch (ArgumentException)
            {
            }

            return string.Empty;
        }

        internal static bool DirectoryExists(this string self)
        {
            return Directory.Exists(self);
        }

        internal static bool FileExists(this string self)
        {
            return File.Exists(self);
        }
    }
}
