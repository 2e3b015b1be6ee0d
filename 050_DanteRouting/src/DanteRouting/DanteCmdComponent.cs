/*
 * Adds a "DanteRouting" command level to the shared interpreter, then fills it with the commands
 * of every exported ICommand part that the container supplies. The level is static and is added to
 * the interpreter from the static constructor. Commands are attached only after imports are
 * satisfied.
 */
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteRouting.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
namespace DanteRouting;

/// <summary>
/// Extends CmdLevel with commands from the <see cref="MEF" /> container.
/// </summary>
[PartCreationPolicy(CreationPolicy.Shared)]
[Export(typeof(IServerBootstrapComponent))]
internal sealed class DanteCmdComponent : InitComponentImporter<ICommand>, IServerBootstrapComponent
{
    private static readonly CmdLevel cmdLevel = new ("DanteRouting", "Commands relating to types in the DanteRouting namespace.");

    /// <summary>
    /// Runs before the first instance is created, so the level is already in the interpreter when
    /// commands are added to it.
    /// </summary>
    static DanteCmdComponent()
    {
        Singleton<Interp>.Instance.AddCmd(cmdLevel);
    }

    [ImportingConstructor]
    private DanteCmdComponent()
    {
        TraceConstruction();
    }

    public void TraceConstruction()
    {
        this.TraceConstructionExtension();
    }

    protected override void HandleImportsSatisfied()
    {
        base.HandleImportsSatisfied();

        // Each imported command's Cmd is read once here; both command classes in this document
        // build a new Cmd object on every read.
        foreach (var cmd in Components)
        {
            cmdLevel.AddCmd(cmd.Cmd);
        }
    }
}
