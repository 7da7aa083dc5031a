/*
 * Writes the assay passed as the command parameter to the custom items folder as a new XML assay
 * element, picking the concrete class from the assay's Type. CanExecute accepts only a non-null
 * Assay. Execute first switches ProjectSelection into add-assay mode, then casts the parameter and
 * hands it to AssayXmlWriter.CreateNewAssayElement.
 */
using System;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Passivation;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Vent;
using Build.Common.PropertyClasses.Project.Wash;
using Build.XMLWorker.Writer;

namespace Build.ViewModel.Commands.Assays
{
    public class CmdSaveAssay : ICommand
    {
        /// <summary>
        /// Returns false for null and for any object that is not an Assay, so a command source
        /// bound without a proper parameter stays disabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (parameter == null)
            {
                return false;
            }
            if (parameter as Assay == null)
            {
                return false;
            }
            return true;
        }

        public void Execute(object parameter)
        {
            // Set before the parameter check, so add-assay mode is turned on even when the
            // parameter is not an Assay and nothing gets written.
            MainViewModel.VMProject.ProjectSelection.IsAddAssayMode = true;
            var assay = parameter as Assay;
            if (assay == null)
            {
                return;
            }
            // Channel and regeneration assays have no case here, so nothing is written for them.
            // Each cast relies on Type matching the runtime class; a mismatch throws
            // InvalidCastException.
            switch (assay.Type)
            {
                case FileType.KineticSizingFile:
                {
                    var kineticsAssay = (KineticSizingAssay) parameter;
                    // Every case writes to the same folder returned by
                    // HelperForPaths.GetCustomItemsFolder().
                    AssayXmlWriter.CreateNewAssayElement(kineticsAssay, HelperForPaths.GetCustomItemsFolder());
                    break;
                }
                case FileType.PassivationFile:
                {
                    var passivationAssay = (PassivationAssay) parameter;
                    AssayXmlWriter.CreateNewAssayElement(passivationAssay, HelperForPaths.GetCustomItemsFolder());
                    break;
                }
                case FileType.SizingFile:
                {
                    var sizingAssay = (SizeAssay) parameter;
                    AssayXmlWriter.CreateNewAssayElement(sizingAssay, HelperForPaths.GetCustomItemsFolder());
                    break;
                }
                case FileType.ThermalMeltingFile:
                {
                    var temperatureAssay = (TemperatureAssay) parameter;
                    AssayXmlWriter.CreateNewAssayElement(temperatureAssay, HelperForPaths.GetCustomItemsFolder());
                    break;
                }
                case FileType.TitrationFile:
                {
                    var titrationAssay = (TitrationAssay) parameter;
                    AssayXmlWriter.CreateNewAssayElement(titrationAssay, HelperForPaths.GetCustomItemsFolder());
                    break;
                }
                case FileType.VentFile:
                {
                    var ventAssay = (VentAssay) parameter;
                    AssayXmlWriter.CreateNewAssayElement(ventAssay, HelperForPaths.GetCustomItemsFolder());
                    break;
                }
                case FileType.WashFile:
                {
                    var washAssay = (WashAssay) parameter;
                    AssayXmlWriter.CreateNewAssayElement(washAssay, HelperForPaths.GetCustomItemsFolder());
                    break;
                }
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
