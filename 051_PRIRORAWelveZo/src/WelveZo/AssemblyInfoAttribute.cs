using System;
using System.Reflection;

using WelveZo;
using PRIRORA.UtilsLib;

[assembly: AssemblyProduct(Release.ProductName)]
[assembly: AssemblyCompany(Release.Company)]
[assembly: AssemblyCopyright(Release.Copyright)]
[assembly: AssemblyFileVersion(Release.Version)]
[assembly: AssemblyVersion(Release.Version)]
[assembly: PriroraAssemblyConfigurationName(Release.ConfigurationName)]

namespace WelveZo {
	class AssemblyInfoAttribute : Attribute {
		public AssemblyInfoAttribute(string str) {}
	}
}
