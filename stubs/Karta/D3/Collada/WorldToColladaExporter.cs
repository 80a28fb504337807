// Stand-in for the missing Karta map engine: writes the 3D world as a Collada (.dae) file with its terrain texture.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Brejc.Common.Tasks;

namespace Karta.D3.Collada
{
    public interface IWorldToColladaExporter
    {
        IList<string> Export(ITaskExecutionContext context, World world, string saveDir);
    }

    public class WorldToColladaExporter : IWorldToColladaExporter
    {
        private static readonly XNamespace Ns = "http://www.collada.org/2005/11/COLLADASchema";

        public IList<string> Export(ITaskExecutionContext context, World world, string saveDir)
        {
            Directory.CreateDirectory(saveDir);
            List<string> files = new List<string>();
            string textureFile = world.Name + ".png";
            world.TerrainTextureBitmap.Bitmap.Save(Path.Combine(saveDir, textureFile), System.Drawing.Imaging.ImageFormat.Png);
            files.Add(Path.Combine(saveDir, textureFile));

            string positions = string.Join(" ", world.Vertices.Select(v => Format(v[0]) + " " + Format(v[1]) + " " + Format(v[2])));
            string uvs = string.Join(" ", world.TextureCoordinates.Select(t => Format(t[0]) + " " + Format(t[1])));
            string indices = string.Join(" ", world.Triangles.Select(i => i.ToString(CultureInfo.InvariantCulture) + " " + i.ToString(CultureInfo.InvariantCulture)));
            int vertexCount = world.Vertices.Count;

            XDocument doc = new XDocument(
                new XElement(
                    Ns + "COLLADA",
                    new XAttribute("version", "1.4.1"),
                    new XElement(
                        Ns + "asset",
                        new XElement(Ns + "contributor", new XElement(Ns + "authoring_tool", "Maperitive")),
                        new XElement(Ns + "title", world.Title),
                        new XElement(Ns + "subject", world.Description),
                        new XElement(Ns + "created", DateTime.UtcNow.ToString("s", CultureInfo.InvariantCulture)),
                        new XElement(Ns + "modified", DateTime.UtcNow.ToString("s", CultureInfo.InvariantCulture)),
                        new XElement(Ns + "unit", new XAttribute("name", "meter"), new XAttribute("meter", "1")),
                        new XElement(Ns + "up_axis", "Z_UP")),
                    new XElement(Ns + "library_images", new XElement(Ns + "image", new XAttribute("id", "terrain-image"), new XElement(Ns + "init_from", textureFile))),
                    new XElement(
                        Ns + "library_effects",
                        new XElement(
                            Ns + "effect",
                            new XAttribute("id", "terrain-effect"),
                            new XElement(
                                Ns + "profile_COMMON",
                                new XElement(Ns + "newparam", new XAttribute("sid", "terrain-surface"), new XElement(Ns + "surface", new XAttribute("type", "2D"), new XElement(Ns + "init_from", "terrain-image"))),
                                new XElement(Ns + "newparam", new XAttribute("sid", "terrain-sampler"), new XElement(Ns + "sampler2D", new XElement(Ns + "source", "terrain-surface"))),
                                new XElement(
                                    Ns + "technique",
                                    new XAttribute("sid", "common"),
                                    new XElement(Ns + "lambert", new XElement(Ns + "diffuse", new XElement(Ns + "texture", new XAttribute("texture", "terrain-sampler"), new XAttribute("texcoord", "UVSET0")))))))),
                    new XElement(Ns + "library_materials", new XElement(Ns + "material", new XAttribute("id", "terrain-material"), new XElement(Ns + "instance_effect", new XAttribute("url", "#terrain-effect")))),
                    new XElement(
                        Ns + "library_geometries",
                        new XElement(
                            Ns + "geometry",
                            new XAttribute("id", "terrain"),
                            new XElement(
                                Ns + "mesh",
                                Source("terrain-positions", positions, vertexCount, "X", "Y", "Z"),
                                Source("terrain-uvs", uvs, world.TextureCoordinates.Count, "S", "T"),
                                new XElement(Ns + "vertices", new XAttribute("id", "terrain-vertices"), new XElement(Ns + "input", new XAttribute("semantic", "POSITION"), new XAttribute("source", "#terrain-positions"))),
                                new XElement(
                                    Ns + "triangles",
                                    new XAttribute("material", "terrain-material"),
                                    new XAttribute("count", world.Triangles.Count / 3),
                                    new XElement(Ns + "input", new XAttribute("semantic", "VERTEX"), new XAttribute("source", "#terrain-vertices"), new XAttribute("offset", 0)),
                                    new XElement(Ns + "input", new XAttribute("semantic", "TEXCOORD"), new XAttribute("source", "#terrain-uvs"), new XAttribute("offset", 1), new XAttribute("set", 0)),
                                    new XElement(Ns + "p", indices))))),
                    new XElement(
                        Ns + "library_visual_scenes",
                        new XElement(
                            Ns + "visual_scene",
                            new XAttribute("id", "scene"),
                            new XElement(
                                Ns + "node",
                                new XAttribute("id", "terrain-node"),
                                new XElement(
                                    Ns + "instance_geometry",
                                    new XAttribute("url", "#terrain"),
                                    new XElement(
                                        Ns + "bind_material",
                                        new XElement(
                                            Ns + "technique_common",
                                            new XElement(
                                                Ns + "instance_material",
                                                new XAttribute("symbol", "terrain-material"),
                                                new XAttribute("target", "#terrain-material"),
                                                new XElement(Ns + "bind_vertex_input", new XAttribute("semantic", "UVSET0"), new XAttribute("input_semantic", "TEXCOORD"), new XAttribute("input_set", 0))))))))),
                    new XElement(Ns + "scene", new XElement(Ns + "instance_visual_scene", new XAttribute("url", "#scene")))));

            string daeFile = Path.Combine(saveDir, world.Name + ".dae");
            doc.Save(daeFile);
            files.Add(daeFile);
            return files;
        }

        private static XElement Source(string id, string values, int count, params string[] parameters)
        {
            return new XElement(
                Ns + "source",
                new XAttribute("id", id),
                new XElement(Ns + "float_array", new XAttribute("id", id + "-array"), new XAttribute("count", count * parameters.Length), values),
                new XElement(
                    Ns + "technique_common",
                    new XElement(
                        Ns + "accessor",
                        new XAttribute("source", "#" + id + "-array"),
                        new XAttribute("count", count),
                        new XAttribute("stride", parameters.Length),
                        parameters.Select(p => new XElement(Ns + "param", new XAttribute("name", p), new XAttribute("type", "float"))))));
        }

        private static string Format(double value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }
    }
}
