/*
 * An attribute whose constructor takes one string and neither stores nor uses it.
 */
using System;
using System.Windows;

namespace GUIFramework.ModalDialog
{
  class AssemblyInfoAttribute : Attribute
  {
    public AssemblyInfoAttribute(string str)
    { }
  }
}
