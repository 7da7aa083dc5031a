using System.Runtime.CompilerServices;
using System.Configuration;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Build.Properties
{
	[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.6.0.0")]
	internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase
	{

		private static Settings defaultInstance = ((Settings)(System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

		public static Settings Default {
			get { return defaultInstance; }
		}
		
		[global::System.Configuration.UserScopedSettingAttribute(), global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("CornflowerBlue")]
		public global::System.Drawing.Color Color {
			get {
				return ((global::System.Drawing.Color)(this["Color"]));
			}
			set {
				this["Color"] = value;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute(), global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("small")]
		public string FontSize {
			get {
				return ((string)(this["FontSize"]));
			}
			set {
				this["FontSize"] = value;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute(), global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public global::System.Uri Theme {
			get {
				return ((global::System.Uri)(this["Theme"]));
			}
			set {
				this["Theme"] = value;
			}
		}
	}
}
