/*
 * Saves assays as XML files and builds a zipped script for switch control from an ordered list of
 * assays. CreateNewAssayElement picks the XMLWriter converter that matches the assay's type and
 * saves the result as its own file. CreateScriptForSwitchControl gets a taskflow element from
 * AssaysAsXElement, writes it as indented ASCII into memory and zips it as one entry.
 * AssaysAsXElement first calls GetNewTotalTime, which groups the assays under channel assays,
 * collects samples and sums times. It then fills the autosampler and groups the assays again in
 * TreeAsXElement to write one script per channel. These steps share static GlobalParameters lists,
 * ScriptMethods.NodeNumber, each channel's AssaysAndToolsList and the project's time fields, so
 * the order of calls matters.
 */
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Channel;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Passivation;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Vent;
using Build.Common.PropertyClasses.Project.Wash;
using Build.Common.PropertyClasses.Project.ScriptClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.ScriptClasses.Tools;
using Build.Common.PropertyClasses.Project.SampleClasses;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Build.XMLWorker.Writer
{
	public class AssayXmlWriter
	{
		/// <summary>
		/// Only kinetic, kinetic sizing, passivation, size, temperature, titration, vent and wash
		/// assays are written; any other type leaves the element null and nothing is saved.
		/// </summary>
		public static void CreateNewAssayElement(Assay itemToSave, string folderPath)
		{
			XElement xElement = null;
			switch (itemToSave.Type)
			{
				case FileType.KineticFile:
					xElement = XMLWriter.GetKineticAssayAsXElement((KineticAssay)itemToSave, false);
					break;
				case FileType.KineticSizingFile:
					xElement = XMLWriter.GetKineticSizingAssayAsXElement((KineticSizingAssay)itemToSave, false);
					break;
				case FileType.PassivationFile:
					xElement = XMLWriter.GetPassivationAssayAsXElement((PassivationAssay)itemToSave);
					break;
				case FileType.SizingFile:
					xElement = XMLWriter.GetSizeAssayAsXElement((SizeAssay)itemToSave);
					break;
				case FileType.ThermalMeltingFile:
					xElement = XMLWriter.GetTemperatureAssayAsXElement((TemperatureAssay)itemToSave);
					break;
				case FileType.TitrationFile:
					xElement = XMLWriter.GetTitrationAssayAsXElement((TitrationAssay)itemToSave);
					break;
				case FileType.VentFile:
					xElement = XMLWriter.GetVentAssayAsXElement((VentAssay)itemToSave);
					break;
				case FileType.WashFile:
					xElement = XMLWriter.GetWashAssayAsXElement((WashAssay)itemToSave);
					break;
			}
			if (xElement != null)
			{
				// The declaration names ISO-8859-1 and standalone "yes" and is written at the top
				// of the saved file.
				XDocument activeTrajectoryXDocument = new XDocument(new XDeclaration("1.0", "ISO-8859-1", "yes"), new object[1]
				{
					xElement
				});
				// The path is the folder plus "/" plus the assay name; folder "C:\data" and name
				// "K1" give "C:\data/K1.xml". XDocument.Save overwrites an existing file of that
				// name.
				activeTrajectoryXDocument.Save(folderPath + string.Format("/{0}.xml", new object[1] { itemToSave.Name }), SaveOptions.OmitDuplicateNamespaces);
				return;
			}
		}

		public static void CreateScriptForSwitchControl(List<Assay> assays, ProjectContainer project, string savePath)
		{
			XElement xElement = AssaysAsXElement(assays, project, savePath);
			// The check matches only an element whose content is an empty string, because an
			// element with no content at all is written as "<used_tray_vials />". After the
			// message is shown, the script is still saved.
			if (xElement.ToString().Contains("<used_tray_vials></used_tray_vials>"))
			{
				string message = "We detected a problem in the script. We are very sorry for this mistake from our side. Please send the saved .dbb file to " + project.EmailSupport + " and we will fix the problem as fast as possible.";
				string caption = "Info";
				string buttons = "OK";
				ModernDialog.ShowMessage(message, caption, buttons);
			}
			XDocument d = new XDocument(new object[1] { xElement });
			MemoryStream memoryStream = new MemoryStream();
			XmlWriterSettings settings = new XmlWriterSettings
			{
				Encoding = new ASCIIEncoding(),
				Indent = true,
				IndentChars = "  ",
				OmitXmlDeclaration = true,
				NewLineChars = "\r\n"
			};
			// Disposing the writer flushes it, so the whole document is in the stream before it is
			// rewound.
			using (XmlWriter writer = XmlWriter.Create(memoryStream, settings))
			{
				d.Save(writer);
			}
			// The zip entry reads the stream from its current position, so without rewinding, the
			// entry would be empty.
			memoryStream.Seek(0L, SeekOrigin.Begin);
			var zipFile = new Ionic.Zip.ZipFile();
			// The entry is read from the stream when Save runs, so the stream has to stay open
			// until then.
			zipFile.AddEntry("tempscript", (Stream)memoryStream);
			try
			{
				// Any save error is passed on to the caller, so a file that was not written is
				// reported.
				zipFile.Save(savePath);
				zipFile.Dispose();
			}
			catch
			{
				zipFile.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Throws on a null list. The script blocks are made afresh (GetNewTotalTime) before the
		/// tree is written from them, and their samples are put into the rack's containers again,
		/// so the script carries their positions. The tree must be built before the general
		/// parameters, since tree building resets and refills the project's total time.
		/// </summary>
		public static XElement AssaysAsXElement(List<Assay> assays, ProjectContainer project, string savePath)
		{
			if (assays == null)
			{
				throw new ArgumentNullException("assays");
			}
			XElement xElement = new XElement(XmlConstants.TaskFlow);
			// The returned text is discarded. The call matters for its side effects: it sets
			// project.AllSamples, each channel's ChannelNumber, every assay's RunTime and
			// project.TotalTimeSwitchControl, which is read two lines below.
			GetNewTotalTime(assays, project);
			HelperForAutosampler.FillAutosamplerInProject(project);
			xElement.Add(TreeAsXElement(assays, project));
			// TotalTimeSwitchControl holds the raw seconds as set by GetNewTotalTime, not the
			// rounded hours and minutes text.
			xElement.Add(XmlAssayProvider.GeneralParametersAsXElement(project, savePath, project.TotalTimeSwitchControl));
			return xElement;
		}

		/// <summary>
		/// Resets the static ligand lists to exactly one control and one target sample, named
		/// "cNL-" plus the chip's Control and Target values; a chip Control of "X" gives "cNL-X".
		/// It is called again for every channel, so each channel starts from the same lists and
		/// chip settings.
		/// </summary>
		private static void InitializationGlobalParameters(ProjectContainer project)
		{
			GlobalParameters.MyProjectSettings.SelectedChip = project.SelectedChip;
			GlobalParameters.LigandTypeList = project.SelectedChip.LigandTypeList;
			GlobalParameters.ControlLigandList.Clear();
			GlobalParameters.TargetLigandList.Clear();
			List<AssaySample> controlLigandList = GlobalParameters.ControlLigandList;
			AssaySample item = new AssaySample
			{
				Name = "cNL-" + project.SelectedChip.Control
			};
			controlLigandList.Add(item);
			List<AssaySample> targetLigandList = GlobalParameters.TargetLigandList;
			AssaySample assaySample = new AssaySample();
			assaySample.Name = "cNL-" + project.SelectedChip.Target;
			item = assaySample;
			targetLigandList.Add(item);
			GlobalParameters.IsDrx2 = project.IsDRX2;
		}

		/// <summary>
		/// Both GetNewTotalTime and TreeAsXElement fill these lists. Without clearing them first,
		/// the second walk would find every assay twice.
		/// </summary>
		private static void ClearListWithAssaysAndToolsFromEachChannel(List<Assay> assays)
		{
			foreach (Assay item in assays)
			{
				if (item.Type == FileType.ChannelFile)
				{
					((Channel)((ChannelAssay)item).ScriptClass).AssaysAndToolsList.Clear();
				}
			}
		}

		/// <summary>
		/// Every assay is added to the list of the nearest channel assay before it. Assays that
		/// come before the first channel assay go to that first channel. For [A, C1, B, C2, D], C1
		/// gets A and B and is written when C2 is reached, and C2 gets D and is written after the
		/// loop. A channel with an empty list is not written, and its time is not counted.
		/// </summary>
		private static XElement TreeAsXElement(List<Assay> assays, ProjectContainer project)
		{
			XElement xElement = new XElement(XmlConstants.Tree);
			double num = 0.0;
			project.NewTotalTime = "0";
			ClearListWithAssaysAndToolsFromEachChannel(assays);
			InitializationGlobalParameters(project);
			// Node numbering restarts at zero for every script that is built.
			ScriptMethods.NodeNumber = 0;
			// First throws InvalidOperationException when the list holds no channel assay.
			ChannelAssay channelAssay = (ChannelAssay)assays.First((Assay x) => x.Type == FileType.ChannelFile);
			Channel channel = (Channel)channelAssay.ScriptClass;
			foreach (Assay assay in assays)
			{
				if (assay.Type == FileType.ChannelFile)
				{
					// The first channel assay is the one already collecting, so it is not flushed
					// when the walk reaches it.
					if (assay != channelAssay && channel.AssaysAndToolsList.Any())
					{
						xElement.Add(channel.CreateScript());
						num += channelAssay.TotalTime;
						// The running total in seconds; the text is replaced by the formatted
						// total at the end of the method.
						project.NewTotalTime = num.ToString();
					}
					channelAssay = (ChannelAssay)assay;
					channel = (Channel)channelAssay.ScriptClass;
					// Each channel starts from freshly reset ligand lists and chip settings.
					InitializationGlobalParameters(project);
				}
				else
				{
					channel.AssaysAndToolsList.Add(assay);
				}
			}
			if (channel.AssaysAndToolsList.Any())
			{
				xElement.Add(channel.CreateScript());
				num += channelAssay.TotalTime;
				project.NewTotalTime = num.ToString();
			}
			// Replaces the running seconds text with the formatted total.
			project.NewTotalTime = HelperForRunTime.SecondsToHoursMinsWithRoundedMin(num);
			return xElement;
		}

		/// <summary>
		/// Uses the same grouping as TreeAsXElement, without writing XML. For each channel that
		/// holds assays, it computes sample consumption, appends that channel's samples to a new
		/// project.AllSamples and adds the channel's TotalTime. An empty list returns "0" and
		/// leaves the project unchanged. A non-empty list without a channel assay throws in First.
		/// </summary>
		public static string GetNewTotalTime(List<Assay> assays, ProjectContainer project)
		{
			if (!assays.Any())
			{
				return "0";
			}
			double num = 0.0;
			project.AllSamples = new List<AssaySample>();
			ClearListWithAssaysAndToolsFromEachChannel(assays);
			InitializationGlobalParameters(project);
			ChannelAssay channelAssay = (ChannelAssay)assays.First((Assay x) => x.Type == FileType.ChannelFile);
			Channel channel = (Channel)channelAssay.ScriptClass;
			foreach (Assay assay in assays)
			{
				if (assay.Type == FileType.ChannelFile)
				{
					if (assay != channelAssay && channel.AssaysAndToolsList.Any())
					{
						// Consumption is set before AllSamples is read, so the appended samples
						// carry the values for this channel's assays.
						channelAssay.SetSampleConsumptionValues();
						project.AllSamples.AddRange(channelAssay.AllSamples);
						num += channelAssay.TotalTime;
					}
					channelAssay = (ChannelAssay)assay;
					channel = (Channel)channelAssay.ScriptClass;
					// Each channel is given its number only when the walk reaches it.
					channel.ChannelNumber = assay.ChannelNr;
					InitializationGlobalParameters(project);
				}
				else
				{
					channel.AssaysAndToolsList.Add(assay);
				}
			}
			if (channel.AssaysAndToolsList.Any())
			{
				channelAssay.SetSampleConsumptionValues();
				project.AllSamples.AddRange(channelAssay.AllSamples);
				num += channelAssay.TotalTime;
			}
			// RunTime is set for every assay that has a script class, channel assays included,
			// from that class's TimeConsumption.
			foreach (Assay assay2 in assays)
			{
				if (assay2.ScriptClass != null)
				{
					assay2.RunTime = HelperForRunTime.SecondsToHoursMins(assay2.ScriptClass.TimeConsumption);
				}
			}
			// Stores raw seconds, while the return value is rounded to hours and minutes.
			project.TotalTimeSwitchControl = num.ToString();
			return HelperForRunTime.SecondsToHoursMinsWithRoundedMin(num);
		}
	}
}
