using EVE_UI_Hierarchy_Viewer.Model;
using Microsoft.UI.Xaml;
using Newtonsoft.Json;
using Sanderling;
using System.Drawing;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace EVE_UI_Hierarchy_Viewer.Utils
{
    internal static class Utils
    {
        /// <summary>
        /// Sets each child's parent link recursively, since the deserialized tree carries only
        /// downward links. Returns the same root, or null for null input.
        /// </summary>
        private static UITreeNode? AddParents(UITreeNode? root)
        {
            if (root == null)
            {
                return null;
            }
            if (root.children == null)
            {
                return root;
            }

            foreach (var child in root.children)
            {
                child.parent = root;
                AddParents(child);
            }
            return root;
        }

        /// <summary>
        /// Reads the big-endian width and height from a PNG header without decoding the image.
        /// Assumes a valid PNG; a shorter file throws at end of stream.
        /// </summary>
        public static Size GetImageSize(String imgPath)
        {
            using BinaryReader binReader = new BinaryReader(File.OpenRead(imgPath));

            //The Width of the PNG Image is stored 16-19th Byte (count begins with 0)
            binReader.BaseStream.Position = 16;
            byte[] width = new Byte[4];

            //We Need to reverse these 4 Bytes, to get the correct 
            //Width of the PNG Image
            for (int i = 0; i < 4; i++)
            {
                // Storing bytes back to front turns big-endian into little-endian for
                // BitConverter, e.g. 00 00 07 80 becomes width 1920.
                width[3 - i] = binReader.ReadByte();
            }

            //convert the ToInt32 method
            int picWidth = BitConverter.ToInt32(width, 0);

            //The height of the image is stored in the next 4 Bytes
            byte[] height = new Byte[4];

            //We Need to reverse these 4 Bytes, to get the correct Height of the PNG Image
            for (int i = 0; i < 4; i++)
            {
                height[3 - i] = binReader.ReadByte();
            }

            //Convert to Int32 again
            int picHeight = BitConverter.ToInt32(height, 0);

            //Finished and return the size
            return new Size(picWidth, picHeight);
        }

        /// <summary>
        /// Returns null when the picker is cancelled. Picking either file of a pair loads both,
        /// because the folder and base name are reused for the JSON and the PNG.
        /// </summary>
        public static async Task<Snapshot?> LoadSnapshot(Window window)
        {
            var fileOpenPicker = new FileOpenPicker();
            var hwnd = WindowNative.GetWindowHandle(window);
            // The picker must be tied to the window handle in a desktop app before it can be
            // shown.
            InitializeWithWindow.Initialize(fileOpenPicker, hwnd);
            fileOpenPicker.ViewMode = PickerViewMode.Thumbnail;
            fileOpenPicker.SuggestedStartLocation = PickerLocationId.PicturesLibrary;
            fileOpenPicker.FileTypeFilter.Add(".json");
            fileOpenPicker.FileTypeFilter.Add(".png");

            var file = await fileOpenPicker.PickSingleFileAsync();
            if (file == null)
            {
                return null;
            }

            var path = Path.GetDirectoryName(file.Path);
            var name = Path.GetFileNameWithoutExtension(file.Path);

            var serializerSettings = new JsonSerializerSettings();
            // Converts JSON objects into immutable dictionaries, the type UIEntry checks for
            // nesting.
            serializerSettings.Converters.Add(new JObjectToImmutableDictionaryConverter());

            return new Snapshot
            {
                Name = name,
                Root = AddParents(
                    JsonConvert.DeserializeObject<UITreeNode>(
                        File.ReadAllText(Path.Combine(path, name + ".json")),
                        serializerSettings)),
                Screenshot = Path.Combine(path, name + ".png"),
            };
        }
    }
}
