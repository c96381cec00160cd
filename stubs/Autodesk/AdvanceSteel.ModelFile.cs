// Stand-in for opening a steel model drawing: reads a JSON model file into the in-memory drawing
// (steel objects, layers, structure groups, derived drawings, project number).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AdvanceSteel.BuildingStructure;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.DerivedDocuments;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.Stub
{
    /// <summary>
    /// Model file: { "projectNumber": "...", "layers": [{"name","color"}],
    ///   "objects": [{"type": class name, "handle": hex (optional), property: value, ...}],
    ///   "groups": [{"name","members": [hex]}],
    ///   "drawings": [{"number","prefix","type","prototype","file","details": [{"title","singleParts","mainParts"}]}] }.
    /// Object properties are the classes' public properties by name (case does not matter), e.g.
    /// "connected"/"features" (hex handles), "userAttributes" ({"9": "x"}), "weights" ([m0,m1,m2,m3]).
    /// </summary>
    public static class ModelFile
    {
        static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            MissingMemberHandling = MissingMemberHandling.Error,
        });

        public static void Load(string path)
        {
            JObject model = JObject.Parse(File.ReadAllText(path));

            foreach (JObject layer in model["layers"] ?? new JArray())
                AcadLayers.Ensure((string)layer["name"], (short)((int?)layer["color"] ?? 7));

            var objects = new List<FilerObject>();
            foreach (JObject item in model["objects"] ?? new JArray())
            {
                var fields = (JObject)item.DeepClone();
                string typeName = (string)fields["type"];
                Type type = typeof(FilerObject).Assembly.GetTypes()
                    .FirstOrDefault(t => t.Name == typeName && typeof(FilerObject).IsAssignableFrom(t));
                if (type == null) throw new InvalidDataException("Unknown object type " + typeName);
                string handle = (string)fields["handle"];
                fields.Remove("type");
                fields.Remove("handle");
                var obj = (FilerObject)fields.ToObject(type, serializer);
                if (handle != null) obj.HandleValue = long.Parse(handle, NumberStyles.HexNumber);
                objects.Add(obj);
            }
            // New handles must not repeat the file's handles.
            long last = objects.Select(o => o.HandleValue).DefaultIfEmpty(0).Max();
            while (StubDrawing.NewHandle() < last) { }
            foreach (FilerObject obj in objects) SteelModel.Add(obj);

            foreach (string layer in objects.OfType<ConstructionElement>().Select(o => o.Layer).Distinct())
                AcadLayers.Ensure(layer, 7);

            foreach (JObject g in model["groups"] ?? new JArray())
            {
                ObjectsGroup group = ObjectsGroup.create(null, (string)g["name"]);
                foreach (string member in g["members"] ?? new JArray())
                    group.Members.Add(long.Parse(member, NumberStyles.HexNumber));
            }

            foreach (JObject drawing in model["drawings"] ?? new JArray())
                SteelModel.Drawings.Add(drawing.ToObject<DerivedDocument>(serializer));

            SteelModel.ProjectNumber = (string)model["projectNumber"] ?? "";
        }
    }
}
