using System.Reflection;
using EVE_UI_Hierarchy_Viewer;
using EVE_UI_Hierarchy_Viewer.Model;
using Newtonsoft.Json;
using Sanderling;

/// <summary>
/// Writes a snapshot's NAME.json and NAME.png and reads them as Utils.LoadSnapshot does, less its
/// file picker.
/// </summary>
static class TestSnapshot
{
    /// <summary>
    /// Some values here exist for specific asserts: the root address is a string where the others
    /// are numbers, the label has both _setText and _text, Overview has _displayWidth beside
    /// _width, and the Icon has no _name.
    /// </summary>
    public const string Json = """
    {
      "pythonObjectAddress": "1", "pythonObjectTypeName": "UIRoot",
      "dictEntriesOfInterest": { "_name": "Desktop", "_width": 200, "_height": 100 },
      "children": [
        {
          "pythonObjectAddress": 2, "pythonObjectTypeName": "Window",
          "dictEntriesOfInterest": {
            "_name": "Overview", "_displayX": 10, "_displayY": 20, "_width": 100, "_displayWidth": 120, "_height": 50,
            "_hint": "Overview Window", "_color": { "aPercent": 100, "rPercent": 50, "gPercent": 25, "bPercent": 0 },
            "pickState": { "int_low32": 7 }, "ids": [ 1, { "a": 2 } ], "children": { "x": 1 }, "scale": 1.5, "bounds": { "left": 10, "top": 20 }
          },
          "children": [
            {
              "pythonObjectAddress": 3, "pythonObjectTypeName": "Label",
              "dictEntriesOfInterest": { "_name": "item", "_setText": "Warp To", "_text": "old", "_displayX": 5, "_displayY": 5, "_width": 40, "_height": 10 }
            },
            {
              "pythonObjectAddress": 4, "pythonObjectTypeName": "Button",
              "dictEntriesOfInterest": { "_name": "item", "_text": "Ok", "_displayX": 50, "_displayY": 5, "_width": 30, "_height": 10, "_hint": "Confirm", "count": "12" },
              "children": [
                { "pythonObjectAddress": 5, "pythonObjectTypeName": "Icon", "dictEntriesOfInterest": { "_displayX": 2, "_displayY": 2, "_width": 8, "_height": 6 } }
              ]
            }
          ]
        },
        {
          "pythonObjectAddress": 6, "pythonObjectTypeName": "Window",
          "dictEntriesOfInterest": { "_name": "Chat", "_displayX": 120, "_width": 80, "_height": 100 }
        }
      ]
    }
    """;

    public static Snapshot Load(string json = Json, int width = 200, int height = 100)
    {
        // Each call writes into a new temp folder, so loads never share a screenshot file.
        var folder = Directory.CreateTempSubdirectory().FullName;
        // A PNG's signature and IHDR chunk start, the width and height big-endian.
        var png = new byte[24];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
        // Reversing BitConverter's bytes gives big-endian only on a little-endian host. The 24
        // bytes hold just the header, and the width and height given here come back as
        // ScreenshotSize.
        BitConverter.GetBytes(width).Reverse().ToArray().CopyTo(png, 16);
        BitConverter.GetBytes(height).Reverse().ToArray().CopyTo(png, 20);
        File.WriteAllBytes(Path.Combine(folder, "snap.png"), png);

        var serializerSettings = new JsonSerializerSettings();
        serializerSettings.Converters.Add(new JObjectToImmutableDictionaryConverter());
        // AddParents is private and found by name. After a rename this is null and every load
        // throws. Without it, parent stays unset.
        var addParents = typeof(EVE_UI_Hierarchy_Viewer.Utils.Utils).GetMethod("AddParents", BindingFlags.NonPublic | BindingFlags.Static)!;
        return new Snapshot
        {
            Name = "snap",
            Root = (UITreeNode?)addParents.Invoke(null, [JsonConvert.DeserializeObject<UITreeNode>(json, serializerSettings)]),
            Screenshot = Path.Combine(folder, "snap.png"),
        };
    }

    public static UITreeNode Root() => Load().Root!;
}
