/*
 * Disposable base for layouts that apply a MADI connector mapping through ConfigureConnectors.
 */
using PRIRORA.BulkIO;
using PRIRORA.DspIO;
using PRIRORA.UtilsLib;
using System.Collections.Generic;

namespace Blacklight
{
  internal abstract class XmlFileLayout : DisposableObject
  {
    public abstract void ConfigureConnectors(IEnumerable<MadiConnector> mapping);
  }
}
