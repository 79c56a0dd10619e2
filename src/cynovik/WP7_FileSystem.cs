/*
 * Implements the file-system interface on top of the XNA title container and the application's
 * isolated storage. Streams are opened with TitleContainer.OpenStream, while directory listings
 * come from the isolated store; names that begin with '.' are skipped, and each remaining name is
 * passed to a callback or to the VFS overlay or split handlers. Existence checks go through
 * GetFileInfo, which treats any path as an existing regular file of size zero unless it is in a
 * fixed list of missing texture files. OpenInputStream, OpenOutputStream and CreateDirectory all
 * depend on that answer.
 */
using System;
using System.Linq;
using System.IO.IsolatedStorage;
using System.IO;
using Microsoft.Xna.Framework;

namespace cynovik
{
    public class WP7_FileSystem : IFileSystem
    {
        public WP7_FileSystem()
            : base()
        {

        }

        public override System.IO.Stream OpenInputStream(string path)
        {
            FileInfo info;
            // Returns null without touching the title container only when GetFileInfo reports the
            // path missing, which happens just for the listed texture paths. The isDirectory test
            // never fires, because GetFileInfo always sets it to false.
            if (!GetFileInfo(path, out info) || info.isDirectory)
            {
                return null;
            }

            Stream stream = null;

            // We don't check whether the file is local or internal, because the file could be in theory
            // in both levels.

            // local storage
            try
            {
                // Any exception from OpenStream, such as a file absent from the title container,
                // is swallowed, and the method returns null, so callers must check for null rather
                // than catch.
                stream = TitleContainer.OpenStream(path);
            }
            catch (Exception)
            {
            }

            return stream;
        }

        public override System.IO.Stream OpenOutputStream(string path)
        {
            string parent = Path.Parent(path);

            FileInfo info;
            // The parent is created only when GetFileInfo reports it missing. Since every path but
            // the listed ones counts as present, CreateDirectory runs only when the parent is one
            // of those paths. If creation fails, the method returns null.
            if (!GetFileInfo(parent, out info) && !CreateDirectory(parent))
            {
                return null;
            }

            Stream stream = null;

            // We don't check whether the file is local or internal, because the file could be in theory
            // in both levels.

            // local storage
            try
            {
                // Opened through the title container exactly as in OpenInputStream, with any
                // failure turned into a null return.
                stream = TitleContainer.OpenStream(path);
            }
            catch (Exception)
            {
            }

            return stream;
        }

        public override void ForEach(string path, cynovik.IFileSystem.FileCallback func)
        {
            try
            {
                // The store is disposed when the using block ends. An IsolatedStorageException
                // from opening or listing ends the walk silently, and callbacks already made for
                // earlier names stand.
                using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    string[] files = iso.GetFileNames(path);

                    if (files == null)
                    {
                        return;
                    }

                    for (int i = 0; i < files.Length; ++i)
                    {
                        // We don't want to enumerated hidden files. Hidden files in windows are prefixed with a '.'.
                        if (files[i][0] == '.')
                        {
                            continue;
                        }

                        func(files[i]);
                    }
                }
            }
            catch (IsolatedStorageException)
            {
            }
        }

        /// <summary>
        /// Same listing and hidden-name filter as ForEach, but each visible name goes to
        /// vfs.OverlayChild, with the parent node, mount and both paths passed unchanged on every
        /// iteration.
        /// </summary>
        public override void ForEachOverlayChild(VFS vfs, string fsPath, VFS.Node parent, VFS.MountNode mount, string fsPath2,
                                                       string mountPath)
        {
            try
            {
                using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    string[] files = iso.GetFileNames(fsPath);

                    if (files == null)
                    {
                        return;
                    }

                    for (int i = 0; i < files.Length; ++i)
                    {
                        // We don't want to enumerated hidden files. Hidden files in windows are prefixed with a '.'.
                        if (files[i][0] == '.')
                        {
                            continue;
                        }

                        vfs.OverlayChild(parent, mount, fsPath2, mountPath, files[i]);
                    }
                }
            }
            catch (IsolatedStorageException)
            {
            }
        }

        /// <summary>
        /// Same listing and filter again; each visible name is passed to vfs.SplitChild for the
        /// given node.
        /// </summary>
        public override void ForEachSplitChild(VFS vfs, string fsPath, VFS.Node node)
        {
            try
            {
                using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    string[] files = iso.GetFileNames(fsPath);

                    if (files == null)
                    {
                        return;
                    }

                    for (int i = 0; i < files.Length; ++i)
                    {
                        // We don't want to enumerated hidden files. Hidden files in windows are prefixed with a '.'.
                        if (files[i][0] == '.')
                        {
                            continue;
                        }

                        vfs.SplitChild(node, files[i]);
                    }
                }
            }
            catch (IsolatedStorageException)
            {
            }
        }

        // Files reported as missing in the published version
        static string[] nonExistedFiles = new string[] 
        {
         "published/textures/cars/texture_car_traffic_hatch_white.m3g",
         "published/textures/cars/texture_car_traffic_sedan_black.m3g",
         "published/textures/cars/texture_car_traffic_suv.m3g",
         "published/textures/cars/texture_car_traffic_truck.m3g",
         "published/textures/cars/texture_car_traffic_van.m3g",
         "published/textures/cars/texture_car_traffic_wagon.m3g",
         "published/textures/cars/texture_car_traffic_taxi.m3g"
        };

        /// <summary>
        /// The fields of info are set before any test because an out parameter must be assigned on
        /// every path. The method reports directory false and size 0 for every path, and it returns
        /// false only on an exact, case-sensitive match against nonExistedFiles.
        /// </summary>
        public override bool GetFileInfo(string path, out FileInfo info)
        {
            info.isDirectory = false;
            info.size = 0;

            if (nonExistedFiles.Contains(path))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Recursive: missing ancestors are created first, and the climb stops once Path.Parent
        /// yields an empty string; then path itself is created. Returns false if an ancestor could
        /// not be made or if Directory.CreateDirectory throws, and exceptions are never propagated.
        /// </summary>
        private bool CreateDirectory(string path)
        {
            string parent = Path.Parent(path);

            FileInfo info;
            if ((parent.Length > 0) && !GetFileInfo(parent, out info) && !CreateDirectory(parent))
            {
                return false;
            }

            bool created = true;

            try
            {
                System.IO.Directory.CreateDirectory(path);
            }
            catch (Exception)
            {
                created = false;
            }

            return created;
        }

    }
}
