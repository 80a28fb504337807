/*
 * Registers the command-parsing services in the chest and fills the argument type-parser registry
 * with parsers for angles, bounds, clipping bounds, file sets, colors, mouse positions, URIs and
 * time spans. Initialize adds the arguments parser and a custom registry service, which is also
 * registered as ICommandArgumentTypeParser. It then adds the command parser and the scripting
 * parameters registry. When the registry is created, its create hook runs
 * RegisterCommandArgumentTypeParsers.
 */
using System;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Geometry;
using Maperitive.Scripting.TypeParsers;
using TreasureChest;

namespace Maperitive.ChestInfrastructure
{
    public class CommandsExtension : ChestExtensionBase
    {
        public override void Initialize(IChestMaster chest)
        {
            base.Initialize(chest);
            chest.Add<ICommandArgumentsParser>()
                .AddCustom.Service<ICommandArgumentTypeParsersRegistry>()
                .AlsoRegisterFor<ICommandArgumentTypeParser>()
                .OnCreateDo(RegisterCommandArgumentTypeParsers)
                .Done
                .Add<ICommandParser>()
                .Add<IScriptingParametersRegistry>();
        }

        private void RegisterCommandArgumentTypeParsers(ICommandArgumentTypeParsersRegistry registry)
        {
            registry.RegisterTypeParser<Angular>(new AngularTypeParser());
            registry.RegisterTypeParser<Bounds2>(new Bounds2TypeParser());
            registry.RegisterTypeParser<IGeometryBounds>(new ClippingBoundsTypeParser());
            // FileSetTypeParser receives the chest, so this hook relies on base.Initialize having
            // already set Chest before the registry is first created.
            registry.RegisterTypeParser<FileSet>(new FileSetTypeParser(this.Chest));
            registry.RegisterTypeParser<GisColor>(new GisColorTypeParser());
            registry.RegisterTypeParser<Karta.MapControlling.MousePosition>(new MousePositionTypeParser());
            registry.RegisterTypeParser<Uri>(new UriTypeParser());
            registry.RegisterTypeParser<TimeSpan>(new TimeSpanTypeParser());
        }
    }
}
