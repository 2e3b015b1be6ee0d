using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace PRIRORA.ScreenConfigurationLib
{
	/// <summary>
	/// This class provides an abstract to user's hibernation settings via the .xml file
	/// </summary>
	public partial class ScreenConfigFileManager
	{
		#region Members

		private readonly string _configFileDir;
		private readonly string _configFileName;
		private readonly XmlDocument _configDoc;

		#endregion

		#region Public methods

		/// <summary>
		/// With a null name the default user file is tried first, then an OS-specific path. Any
		/// file that cannot be loaded throws, so construction either yields a loaded document or
		/// fails.
		/// </summary>
		public ScreenConfigFileManager(string configFileName)
		{
			_configDoc = new XmlDocument();

			if (configFileName == null)
			{
				_configFileDir = TalbeVik.SystemFilePaths.ConfigFileDir;
				// This path is built with "/" rather than Path.Combine.
				_configFileName = SystemFilePaths.ConfigFileDir + "/UserScreensConfig.xml";
				if (!ProcessUtil.GetXmlDocument(_configDoc, _configFileName, true))
				{
					// This doesn't really work because the tablet app needs admin access to change defaults
					if ((int)ApplicationVersion.GetOsMajorVersion() >= (int)WindowsOSVersions.VistaOrNewer)
					{
						_configFileName = PriroraConfigDir.GetOsSubDirectory("ScreenConfig") + "\\UserScreensConfig.xml";
					}
				}
			}
			else
			{
				_configFileName = configFileName;
				_configFileDir = ".";
			}

			if (!ProcessUtil.GetXmlDocument(_configDoc, _configFileName, true))
			{
				throw new Exception($"Unable to load the user screen configuration file from {_configFileName}.");
			}
		}

		/// <summary>
		/// Builds a sample document with a single Main screen that has rotation disabled, and
		/// writes it to _configFileName.
		/// </summary>
		private void PopuplateConfigNode(XmlNode root)
		{
			// Add the nodes to the document.
			root.AppendChild(_configDoc.CreateNode(XmlNodeType.Comment, "Comment",
			                                          "This file controls the size and position of plugins within prirora exceed. This file is parsed on startup of exceed."));

			var rootNode = _configDoc.CreateElement("UserScreenConfiguration");
			root.AppendChild(rootNode);

			// Create an example screen
			var screenNode = _configDoc.CreateElement("Screen");
			var attribute = _configDoc.CreateAttribute("Id");
			attribute.Value = ScreenID.Main.ToString();
			screenNode.Attributes.Append(attribute);

			rootNode.AppendChild(screenNode);
			rootNode.AppendChild(_configDoc.CreateNode(XmlNodeType.Comment, "Comment", "Control if this screen should rotate or not"));

			// Add the rotation settings
			var rotateEnabledNode = _configDoc.CreateElement("RotateEnabled");
			rotateEnabledNode.InnerText = "false";
			screenNode.AppendChild(rotateEnabledNode);
			screenNode.AppendChild(_configDoc.CreateNode(XmlNodeType.Comment, "Comment", "Potential values are: Zero, Identity, Rotate90, Rotate180, Rotate270"));
			var desiredRotation = _configDoc.CreateElement("DesiredRotation");
			desiredRotation.InnerText = "Zero";
			screenNode.AppendChild(desiredRotation);

			// Finally save it to disk.
			ProcessUtil.PutXmlDocument(_configDoc, _configFileName, true);
		}

		#endregion

		#region Old stuff

		/// <summary>
		/// A virtual node representing the display devices
		/// </summary>
		private XmlNode _displayDevices;

		/// <summary>
		/// The name of the device we are currently working with ("Display#")
		/// </summary>
		private string _currentDeviceName = string.Empty;

		/// <summary>
		/// A virtual node representing the currently selected display device
		/// </summary>
		private XmlNode _currentDeviceNode;

		#region Test interface

		/// <summary>
		/// Registers the file editing commands under the PRIRORA level. Each call adds them again.
		/// </summary>
		public void ShowConfigCmd()
		{
			var level = Singleton<Interp>.Instance.FindOrAddLevel("PRIRORA", "Master level");
			level.AddCmd(new Cmd("PathConfig", "Config dir", DisplayConfigDir));

			var obj = PriroraConfigDir.Instance;
			level.AddCmd(new Cmd("List", "Print screen configuration details", DisplayConfiguration));
			level.AddCmd(new Cmd("AddDevice", "Create a screen device", AddDeviceCmd, new[]{new Argument("DeviceName", "<String> The adaptor device's DisplayDevice.DeviceString describing the display device you want to modify.")}));
			level.AddCmd(new Cmd("SetPowerState", "Set the standby PowerState", SetPowerStateCmd, new[]{new Argument("Index", "<Int> The screen identifier as defined in the file starting with 1"), new Argument("PowerState", "<Int> The standby PowerState for the device")}));
			level.AddCmd(new Cmd("TurnOffOnHibernate", "Turn off the screen when the computer hibernates", TurnOffOnHibernateCmd, new[]{new Argument("Index", "<Int> The screen identifier as defined in the file. Starts with 1"), new Argument("Enabled", "<Bool> True to turn off the screen after hibernate")}));
			level.AddCmd(new Cmd("TurnOffOnStandby", "Turn off the screen when the computer hibernates", TurnOffOnStandbyCmd, new[]{new Argument("Index", "<Int> The screen identifier as defined in the file. Starts with 1"), new Argument("Enabled", "<Bool> True to turn off the screen after hibernate")}));
		}

		private void DisplayConfigDir(UserArgumentValues obj)
		{
			Console.WriteLine("Configuration file Directory: " + _configFileDir);
			Console.WriteLine($"Config File Name: {_configFileName}");
		}

		private void TurnOffOnHibernateCmd(UserArgumentValues obj)
		{
			int index;
			if (obj.GetInt32ValueForArgument("Index", out index))
			{
				DisplayState displayState;
				// forceCreate is true here, so a Device node is appended when none exists for this
				// index; an existing one is reused.
				if (SetCurrentDisplay(index, out displayState, true))
				{
					bool tempVal;
					// 2: TurnOffOnHibernate
					if (!obj.GetBoolValueForArgument("Enabled", out tempVal))
					{
						Console.WriteLine("TurnOffOnHibernate not understood");
					}
					else
					{
						SetBoolForDeviceTag(_currentDeviceNode, "TurnOffOnHibernate", tempVal, true);
						ProcessUtil.PutXmlDocument(_configDoc, _configFileName, true);
						Trace.WriteLine($"File:{_configFileName} TurnOffOnHibernate to {tempVal}");
					}
				}
				else
				{
					Trace.WriteLine("Unable to set disaplay state");
				}
			}
		}

		private void TurnOffOnStandbyCmd(UserArgumentValues obj)
		{
			int index;

			if (obj.GetInt32ValueForArgument("Index", out index))
			{
				DisplayState displayState;
				if (SetCurrentDisplay(index, out displayState, true))
				{
					bool tempVal;
					//3: TurnOffOnStandby
					if (!obj.GetBoolValueForArgument("Enabled", out tempVal))
					{
						Console.WriteLine("TurnOffOnStandby not understood");
					}
					else
					{
						SetBoolForDeviceTag(_currentDeviceNode, "TurnOffOnStandby", tempVal, true);
						ProcessUtil.PutXmlDocument(_configDoc, _configFileName, true);
						Console.WriteLine($"File:{_configFileName} TurnOffOnStandby to {tempVal}");
					}
				}
				else
				{
					Console.WriteLine("Cannot set display state");
				}
			}
		}

		private void SetPowerStateCmd(UserArgumentValues obj)
		{

			int index;
			if (obj.GetInt32ValueForArgument("Index", out index))
			{
				DisplayState displayState;
				if (SetCurrentDisplay(index, out displayState, true))
				{
					PowerState powerState;
					if (obj.GetEnumValueForArgument("PowerState", out powerState))
					{
						ChangeTextNode(_currentDeviceNode, "PowerState", powerState);
						ProcessUtil.PutXmlDocument(_configDoc, _configFileName, true);
						Console.WriteLine($"File:{_configFileName} PowerState to {powerState}");
					}
					else
					{
						Trace.WriteLine($"File:{_configFileName} PowerState not understood");
					}
				}
			}
		}

		private void AddDeviceCmd(UserArgumentValues obj)
		{
			string deviceString;
			if (obj.GetStringValueForArgument("DeviceName", out deviceString))
			{
				AddNewScreenConfiguration(deviceString);
				ProcessUtil.PutXmlDocument(_configDoc, _configFileName, true);
			}
		}

		/// <summary>
		/// A debug function to print out the contents of the config file.
		/// </summary>
		/// <param name="cmd_args"></param>
		private void DisplayConfiguration(UserArgumentValues cmd_args)
		{
			XmlNode show = _configDoc.SelectSingleNode("//ConfigurationFile");

			ProcessUtil.OutputCoding(show);
		}

		#endregion

		#region Internal filing cabinet

		/// <summary>
		/// Sets the working node and working device name for the display device.
		/// Changes to the desired display should always use this method.
		/// </summary>
		/// <param name="index">Which display index we should be working with. This index is 1 based.</param>
		/// <param name="displayState">Get the associated DisplayState</param>
		/// <param name="forceCreate">Create the display if it doesn't exist. This operation is idempotent.</param>
		/// <returns></returns>
		private bool SetCurrentDisplay(int index, out DisplayState displayState, bool forceCreate = false)
		{
			if ((_displayDevices == null) || forceCreate)
			{
				// When the document has no ConfigurationFile/DisplayDevices node no display can be set.
				_displayDevices = _configDoc.SelectSingleNode("//ConfigurationFile/DisplayDevices");
			}

			displayState = null;
			if (_displayDevices == null)
			{
				return false;
			}

			XmlNodeList nodes = _displayDevices.SelectNodes("Device");

			if (nodes.Count == 0 || (forceCreate && !nodes.Cast<XmlNode>().Any(n => Convert.ToInt32(n.Attributes.GetNamedItem("Index")?.InnerText) == index)))
			{
				// No Device node exists for this index, so create a working one
				XmlElement newNode = _configDoc.CreateElement("Device");
				XmlAttribute nameAttribute = _configDoc.CreateAttribute("Name");
				XmlAttribute indexAttribute = _configDoc.CreateAttribute("Index");

				newNode.Attributes.Append(nameAttribute);
				newNode.Attributes.Append(indexAttribute);
				_displayDevices.AppendChild(newNode);
				_currentDeviceName = nameAttribute.Value = "Display" + index;
				indexAttribute.Value = index.ToString();

				_currentDeviceNode = newNode;
			}
			else
			{
				foreach (XmlNode node in nodes)
				{
					XmlNode indexNode = node.Attributes.GetNamedItem("Index");

					// A Device without an Index attribute makes indexNode null and throws here.
					if (Convert.ToInt32(indexNode.InnerText) == index)
					{
						// So the next API call can remember the name of the display device 
						_currentDeviceName = node.Attributes.GetNamedItem("Name").InnerText;
						_currentDeviceNode = node;
						displayState = _displayDevices.SelectSingleNode("DisplayState") as DisplayState;
						return true;
					}
				}
			}

			return (_currentDeviceName != string.Empty);
		}

		/// <summary>
		/// Adds a new configuration to the xml file
		/// </summary>
		/// <param name="deviceName">DeviceName of the display</param>
		private void AddNewScreenConfiguration(string deviceName)
		{
			// Clearing the cached node forces SetCurrentDisplay to look it up again in the current
			// document.
			_displayDevices = null;
			int index = 1;
			bool deviceFound = false;
			foreach (ScreenSettings settings in ScreenConfiguration.Instance.GetScreens())
			{
				if (settings.DeviceName == deviceName)
				{
					index = Int32.Parse(settings.Name.Replace("Screen_", String.Empty));
					deviceFound = true;
					break;
				}
			}

			if (deviceFound == false)
			{
				Trace.WriteLine($"Could not find device '{deviceName}'");
			}
			else
			{
				DisplayState displayState;
				if (SetCurrentDisplay(index, out displayState, true))
				{
					ChangeTextNode(_currentDeviceNode, "PowerState", PowerState.Off);
					SetBoolForDeviceTag(_currentDeviceNode, "TurnOffOnHibernate", true);
					SetBoolForDeviceTag(_currentDeviceNode, "TurnOffOnStandby", true);
					Console.WriteLine(
						$"File:{_configFileName} Initialize device '{deviceName}' as index {index}");
				}
			}
		}

		#endregion

		#region XML search helpers

		/// <summary>
		/// Finds a child (always an XmlElement) within an XmlNode with the given name.
		/// </summary>
		/// <param name="node">The parent node</param>
		/// <param name="childName">The child node name to look for</param>
		/// <param name="forceCreate">If the child node does not exist, create it</param>
		/// <returns></returns>
		private XmlNode GetChildNodeForNamedNode(XmlNode node, string childName, bool forceCreate = false)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if ((childNode.Name == childName))
				{
					Console.WriteLine($"{childName} identified");
					return childNode;
				}
			}

			if (forceCreate)
			{
				Console.WriteLine($"{childName} not identified - adding");
				XmlElement newNode = _configDoc.CreateElement(childName);
				node.AppendChild(newNode);
				return newNode;
			}

			return null;
		}

		/// <summary>
		/// Retrieves the name of the display device as a string
		/// </summary>
		/// <returns>display device name, empty string if not found associated with any ConfigurationFile</returns>
		private string GetDisplayDeviceName()
		{
			return _currentDeviceName;
		}

		#endregion

		#region XML search interface

		/// <summary>
		/// Extract the value of a child node of a given node
		/// </summary>
		/// <param name="node">The parent node</param>
		/// <param name="childName">The child node name to search for</param>
		/// <returns>The value found in the child node, if it can be converted, otherwise null</returns>
		private string GetTextForChildNode(XmlNode node, string childName)
		{
			XmlNode childNode = GetChildNodeForNamedNode(node, childName);
			if (childNode == null) return null;
			return childNode.InnerText;
		}

		/// <summary>
		/// Searched for a boolean tag within the devices. Unlike other search routines this will NOT create a new node.
		/// </summary>
		/// <param name="node">Which node do you want to check</param>
		/// <param name="childName">The name of the boolean child.</param>
		/// <returns></returns>
		private bool GetBoolForDeviceTag(XmlNode node, string childName)
		{
			return GetBoolForNode(node, childName, false);
		}

		/// <summary>
		/// Returns the boolean value of a child node
		/// </summary>
		/// <returns>The boolean value, false if the node does not exist</returns>
		private bool GetBoolForNode(XmlNode node, string content, bool buildNode = false)
		{
			XmlNode ret = GetChildNodeForNamedNode(node, content, buildNode);
			if (ret != null)
			{
				return Convert.ToBoolean(ret.InnerText.Replace(" ", string.Empty));
			}

			return false;
		}

		/// <summary>
		/// Set the boolean value in a child node of a named node
		/// </summary>
		/// <param name="node">The parent node</param>
		/// <param name="childName">The name of the child node</param>
		/// <param name="value">True to set the node</param>
		/// <param name="forceCreate"></param>
		private void SetBoolForDeviceTag(XmlNode node, string childName, bool value, bool forceCreate = false)
		{
			XmlNode hbn = GetChildNodeForNamedNode(node, childName, forceCreate);
			if (hbn != null)
			{
				hbn.InnerText = value.ToString();
			}
		}

		/// <summary>
		/// Find an XmlNode within the XmlDocument with the given name
		/// </summary>
		/// <param name="name">The node name to search for</param>
		/// <param name="buildNode">If the node is not found, add one</param>
		/// <returns></returns>
		public XmlNode GetNamedNode(string name, bool buildNode = false)
		{
			XmlNode rootNode = _configDoc.SelectSingleNode("//ConfigurationFile");
			return GetChildNodeForNamedNode(rootNode, name, buildNode);
		}

		#endregion

		#region Prirora Exceed

		/// <summary>
		/// Returns the digitizer settings from a configuration.
		/// </summary>
		/// <returns></returns>
		public DigitizerSettings[] GetDigitizerSettings()
		{
			List<DigitizerSettings> settings = new List<DigitizerSettings>();
			XmlNodeList nodes = _configDoc.SelectNodes("//Screen");
			foreach (XmlNode node in nodes)
			{
				DigitizerSettings setting = new DigitizerSettings();
				setting.Id = (ScreenID)Enum.Parse(typeof(ScreenID), node.Attributes.GetNamedItem("Id").InnerText);
				if (node["InversionAxis"] != null && node["Coordinates"] != null && node["PenType"] != null)
				{
					setting.InversionAxis = (InversionAxis)Enum.Parse(typeof(InversionAxis), node["InversionAxis"].InnerText);
					setting.CoordinateSettings =
						(CoordinateSettings)Enum.Parse(typeof(CoordinateSettings), node["Coordinates"].InnerText);
					setting.PenType = (PenType)Enum.Parse(typeof(PenType), node["PenType"].InnerText);
				}

				settings.Add(setting);
			}

			return settings.ToArray();
		}

		#endregion
		#endregion
	}
}
