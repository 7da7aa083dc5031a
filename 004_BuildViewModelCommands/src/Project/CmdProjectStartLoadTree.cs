/*
 * Resets the three assay collections bound to the view, puts fixed default assays into the first
 * two, and then hands the folder path to the project's fill-tree-folder command. Execute takes the
 * folder path as its parameter. CanExecute allows a run only when that folder exists and the
 * project's TreeHasBeenLoaded flag is false. Execute sets that flag, so after one run CanExecute
 * keeps returning false until something else clears it. The shared busy flag is raised at the
 * start of Execute and lowered at its end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project.Channel;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Passivation;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Vent;
using Build.Common.PropertyClasses.Project.Wash;
using Build.ZipWorker.Interfaces;

namespace Build.ViewModel.Commands.Project
{
    public class CmdProjectStartLoadTree : ICommand
    {
        /// <summary>
        /// Receives the Channel, Passivation, Wash and Standby default assays, in that order, on
        /// every Execute.
        /// </summary>
        private readonly ObservableCollection<Assay> _treeSource;
        /// <summary>
        /// Receives the Kinetics, Titration, Sizing and Melting default assays, in that order, on
        /// every Execute.
        /// </summary>
        private readonly ObservableCollection<Assay> _treeSource2;
        /// <summary>
        /// Emptied by Execute but not seeded with defaults here.
        /// </summary>
        private readonly ObservableCollection<Assay> _treeSource3;

        /// <summary>
        /// Link on TreeFill interface, which interacts with file system and fill tree.
        /// </summary>
        public ITreeFill TreeFill { get; set; }

        /// <summary>
        /// Create new command that fills the default assays and loads the tree from the given folder
        /// </summary>
        /// <param name="treeSource">Collection that will be bound with property of View</param>
        /// <param name="treeFill">Reference on method for filling tree from the main model. Interface</param>
        public CmdProjectStartLoadTree(ObservableCollection<Assay> treeSource, ITreeFill treeFill, 
            ObservableCollection<Assay> treeSource2, ObservableCollection<Assay> treeSource3)
        {
            if (treeSource == null)
            {
                throw new ArgumentNullException("treeSource");
            }
            if (treeFill == null)
            {
                throw new ArgumentNullException("treeFill");
            }
            TreeFill = treeFill;
            _treeSource = treeSource;
            _treeSource2 = treeSource2;
            _treeSource3 = treeSource3;
        }
        /// <summary>
        /// Each collection is cleared before the defaults are added, so running the command again
        /// rebuilds the same fixed set instead of appending duplicates.
        /// </summary>
        public void Execute(object parameter)
        {
            MainViewModel.VMVisualStates.VisualStates.IsBusy = true;

            _treeSource.Clear();
            // CanExecute rejects a null parameter, so this ToString call only sees a path that has
            // already been checked to exist.
            string rPath = parameter.ToString();
            _treeSource.Add(GetDefaultChannelAnalysis());
            _treeSource.Add(GetDefaultPassivationAnalysis());
            _treeSource.Add(GetDefaultWashAnalysis());
            _treeSource.Add(GetDefaultVentAnalysis());

            _treeSource2.Clear();
            if (!_treeSource2.Any())
            {
                _treeSource2.Add(GetDefaultKineticSizingAnalysis());
                _treeSource2.Add(GetDefaultTitrationAnalysis());
                _treeSource2.Add(GetDefaultSizingAnalysis());
                _treeSource2.Add(GetDefaultThermalMeltingAnalysis());   
            }

            _treeSource3.Clear();

            // The folder is loaded only after all default assays are in place.
            FillAssaysTree(rPath);
            // Setting this flag makes CanExecute return false, which blocks a second load. It is
            // set even when the fill-tree-folder command declined to run.
            MainViewModel.VMProject.TreeHasBeenLoaded = true;
            MainViewModel.VMVisualStates.VisualStates.IsBusy = false;
        }

        /// <summary>
        /// Builds the fixed Titration assay: it cannot be removed, its time, AOS and mass totals
        /// start at the string "0", and it is flagged as a default assay.
        /// </summary>
        private Assay GetDefaultTitrationAnalysis()
        {
            var titrationAssay = new TitrationAssay
                                            {
                                                Name = "Titration",
                                                Type = Common.Enums.FileType.TitrationFile,
                                                CanBeRemoved = false,
                                                TimeTotal = "0",
                                                AosTotal = "0",
                                                MassTotal = "0",
                                                IsDefaultAssay = true
                                            };
            return titrationAssay;
        }
        /// <summary>
        /// Builds the fixed Melting assay as a TemperatureAssay, with the same non-removable,
        /// zero-total, default settings as the titration assay.
        /// </summary>
        private Assay GetDefaultThermalMeltingAnalysis()
        {

            var kinSizAssay = new TemperatureAssay
                                            {
                                                Name = "Melting",
                                                Type = Common.Enums.FileType.ThermalMeltingFile,
                                                CanBeRemoved = false,
                                                TimeTotal = "0",
                                                AosTotal = "0",
                                                MassTotal = "0",
                                                IsDefaultAssay = true
                                            };
            return kinSizAssay;
        }
        /// <summary>
        /// Builds the fixed Sizing assay, which carries six two-value electrode arrays. Every pair
        /// is zero except the third.
        /// </summary>
        private Assay GetDefaultSizingAnalysis()
        {
            var sizAssay = new SizeAssay
                                                        {
                                                            Name = "Sizing",
                                                            Type = Common.Enums.FileType.SizingFile,
                                                            CanBeRemoved = false,
                                                            TimeTotal = "0",
                                                            AosTotal = "0",
                                                            MassTotal = "0",
                                                        };
            sizAssay.Electrode1 = new[] {0, 0};
            sizAssay.Electrode2 = new[] {0, 0};
            sizAssay.Electrode3 = new[] {3, 0};
            sizAssay.Electrode4 = new[] {0, 0};
            sizAssay.Electrode5 = new[] {0, 0};
            sizAssay.Electrode6 = new[] {0, 0};

            // ElectrodeNr is emptied and then refilled in order, so index 0 to 5 holds Electrode1
            // to Electrode6.
            sizAssay.ElectrodeNr.Clear();

            sizAssay.ElectrodeNr.Add(sizAssay.Electrode1);
            sizAssay.ElectrodeNr.Add(sizAssay.Electrode2);
            sizAssay.ElectrodeNr.Add(sizAssay.Electrode3);
            sizAssay.ElectrodeNr.Add(sizAssay.Electrode4);
            sizAssay.ElectrodeNr.Add(sizAssay.Electrode5);
            sizAssay.ElectrodeNr.Add(sizAssay.Electrode6);

            // Replaces the list with a new List that holds the same array references. Changing an
            // electrode array later is therefore seen through both ElectrodeNr and the matching
            // ElectrodeN property.
            sizAssay.ElectrodeNr = new List<int[]>(sizAssay.ElectrodeNr);

            sizAssay.IsDefaultAssay = true;

            return sizAssay;
        }
        private Assay GetDefaultKineticSizingAnalysis()
        {

            // The kinetic sizing assay is built from the project selection that is current when
            // Execute runs.
            var kinSizAssay = new KineticSizingAssay(MainViewModel.VMProject.ProjectSelection)
                                            {
                                                Name = "Kinetics",
                                                Type = Common.Enums.FileType.KineticSizingFile,
                                                CanBeRemoved = false,
                                                TimeTotal = "0",
                                                AosTotal = "0",
                                                MassTotal = "0",
                                                IsDefaultAssay = true
                                            };
            return kinSizAssay;
        }
        private Assay GetDefaultPassivationAnalysis()
        {
            // Unlike the sizing-type defaults, Passivation sets only its name, file type and
            // non-removable flag. IsDefaultAssay and the totals are left at whatever
            // PassivationAssay gives them.
            var passAssay = new PassivationAssay
                                            {
                                                Name = "Passivation",
                                                Type = Common.Enums.FileType.PassivationFile,
                                                CanBeRemoved = false
                                            };
        return passAssay;
        }
        private Assay GetDefaultChannelAnalysis()
        {
            var chAssay = new ChannelAssay
                                          {
                                              Name = "Channel",
                                              Type = Common.Enums.FileType.ChannelFile,
                                              CanBeRemoved = false
                                          };
            return chAssay;
        }
        private Assay GetDefaultVentAnalysis()
        {
            // The vent-file assay is shown under the name "Standby".
            var ventAssay = new VentAssay
                                         {
                                             Name = "Standby",
                                             Type = Common.Enums.FileType.VentFile,
                                             CanBeRemoved = false,
                                         };
            return ventAssay;

        }
        private Assay GetDefaultWashAnalysis()
        {
            var washAssay = new WashAssay
                                         {
                                             Name = "Wash",
                                             Type = Common.Enums.FileType.WashFile,
                                             CanBeRemoved = false,
                                         };
            return washAssay;
        }
        /// <summary>
        /// Loading runs only if the fill-tree-folder command's own CanExecute accepts the path. If
        /// it refuses, the tree keeps just the defaults.
        /// </summary>
        private void FillAssaysTree(string rootPath)
        {
            if (MainViewModel.VMProject.CmdFillTreeFolder.CanExecute(rootPath))
            {
                MainViewModel.VMProject.CmdFillTreeFolder.Execute(rootPath);
            }
        }
        /// <summary>
        /// Can execute when the folder exists and the tree has not been loaded yet
        /// </summary>
        /// <param name="parameter">Folder path</param>
        /// <returns>Whether the tree can be loaded</returns>
        public bool CanExecute(object parameter)
        {
            // The null test comes first so that ToString is never called on a null parameter.
            return parameter != null && Directory.Exists(parameter.ToString()) && !MainViewModel.VMProject.TreeHasBeenLoaded;
        }

        /// <summary>
        /// Implementation of ICommand Interface
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            // Ties this command to CommandManager.RequerySuggested, so WPF asks CanExecute again
            // on its own requery cycles. It does not depend on an explicit change event.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
