using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Build.Common;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.ViewModel;


namespace Build.Pages.Properties.ThermalMelting
{
    /// <summary>
    /// Interaction logic for TemperatureMeasurementSpots.xaml
    /// </summary>
    public partial class TemperatureMeasurementSpots 
    {
        /// <summary>
        /// InitializeComponent loads the XAML and fills the named fields the handlers read (e1 to
        /// e6, e1Sizing to e6Sizing and Grid), so it has to run before any of them is used.
        /// </summary>
        public TemperatureMeasurementSpots()
        {
            InitializeComponent();
            
        }


        /// <summary>
        /// offsets the grid that includes the electrode buttons by a fraction of the window height
        /// </summary>
        private void Grid_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The height is read once per Loaded event, so a window height of 800 gives a top
            // margin of 240. Resizing the window later leaves that margin as it is, and the other
            // three sides stay 0.
            Grid.Margin = new Thickness(0, 0.3*MainViewModel.VMSettings.VisualSettings.WindowHeight, 0, 0);
        }
   
      
        /// <summary>
        /// Handles a click on the sizing button for spot 1. A white button adds spot 1 to the
        /// sizing list without a reference. The accent colour, Orange or CornflowerBlue takes spot
        /// 1 out again and, when no other measured spot still uses 1 as its reference, also drops
        /// 1's {0,1} marker. Any other colour changes nothing in the assay.
        /// </summary>
        private void e1Sizing_OnClick(object sender, RoutedEventArgs e)
        {
            // Both branches dereference the assay, so a null selection throws as soon as either
            // branch is taken.
            TemperatureAssay assay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;
            
              // The button's colour picks the branch. Equals on brushes compares instances, so
              // White, Orange and CornflowerBlue only match when the button holds those exact
              // shared brushes. The accent colour exists only as a Color, so it is wrapped in a
              // new brush and matched by the colour text that ToString returns.
              if (Equals(e1Sizing.Background, Brushes.White))
              {
                // Adds {1,0} without checking whether the list already holds an entry for spot 1.
                assay.ElectrodeNrSizing.Add(new[] { 1, 0});
                // The property gets its own array, separate from the list entry, so in-place edits
                // of the entry never reach it; that is why the drop handlers assign both.
                assay.Electrode1Sizing=new []{ 1, 0, };
              }
              else if (Equals(e1Sizing.Background.ToString(), new SolidColorBrush(FirstFloor.ModernUI.Presentation.AppearanceManager.Current.AccentColor).ToString())
                   || Equals(e1Sizing.Background, Brushes.Orange)||Equals(e1Sizing.Background, Brushes.CornflowerBlue))

                if (assay.ElectrodeNrSizing.Count > 0)
                {
                    // Walks the list by index and, on each pass, first drops spot 1's own entry
                    // and then checks whether 1 is still needed as a reference. Example:
                    // {{1,0},{2,0}} gives i=0, which removes {1,0} and leaves {{2,0}}. Nothing
                    // refers to 1 and there is no {0,1}, and the loop ends because Count is now 1.
                    // This block belongs to the else-if, so it only runs for the accent colour,
                    // Orange and CornflowerBlue.
                    for (int i = 0; i < assay.ElectrodeNrSizing.Count; i++)
                    {
                        // Matches both {1,0} and {1,R}. Reference markers start with 0 and are
                        // never removed by this test.
                        if (assay.ElectrodeNrSizing[i][0] == 1)
                            assay.ElectrodeNrSizing.RemoveAt(i);
                        // Looks for any measured spot (first value not 0) that still has 1 as its
                        // reference. While one exists, the {0,1} marker has to stay because that
                        // spot's pair still points at 1.
                        if(!assay.ElectrodeNrSizing.Any(x => x[0] != 0 && x[1] == 1))
                        {
                            // The first {0,1} marker is removed only when nothing refers to 1 and
                            // such a marker exists.
                            if (assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == 1))
                            {
                                foreach (int[] remain in assay.ElectrodeNrSizing)
                                {
                                    if (remain[0] == 0 && remain[1] == 1)
                                    {
                                        assay.ElectrodeNrSizing.Remove(remain);
                                        // Leaving the foreach right after Remove is required,
                                        // because enumerating a List<int[]> further after it has
                                        // been changed throws InvalidOperationException.
                                        break;
                                    }
                                }
                            }
                        }
                    }                 
                   
                    // Clears spot 1's pair to {0,0}. It sits inside the Count > 0 test, so with an
                    // empty list the property keeps its old value.
                    assay.Electrode1Sizing = new int[2];
                    
                    }
            // Every sizing change alters how many stopped-flow measurements are made, so the run
            // time is recalculated straight away, as the summary's spot boxes do, through the
            // project's total time, which also renews the samples that the rack is filled from.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }


        /// <summary>
        /// Same handling as for spot 1, applied to spot 2. White adds {2,0}; the accent colour,
        /// Orange or CornflowerBlue removes spot 2 and any unused {0,2} marker.
        /// </summary>
        private void e2Sizing_OnClick(object sender, RoutedEventArgs e)
        {
            TemperatureAssay assay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;
          
              if (Equals(e2Sizing.Background, Brushes.White))
              {
                  assay.ElectrodeNrSizing.Add(new[] { 2, 0});
                  assay.Electrode2Sizing=new []{ 2, 0, };
              }
              else if (Equals(e2Sizing.Background.ToString(), new SolidColorBrush(FirstFloor.ModernUI.Presentation.AppearanceManager.Current.AccentColor).ToString())
      || Equals(e2Sizing.Background, Brushes.Orange) || Equals(e2Sizing.Background, Brushes.CornflowerBlue))
             

                if (assay.ElectrodeNrSizing.Count > 0)
                  {
                      // Example with spot 2 as a reference: {{4,2},{0,2}}. Neither entry starts
                      // with 2, and {4,2} still refers to 2, so the marker is kept and the list is
                      // unchanged. Only Electrode2Sizing is reset below.
                      for (int i = 0; i < assay.ElectrodeNrSizing.Count; i++)
                      {
                          if (assay.ElectrodeNrSizing[i][0] == 2)
                              assay.ElectrodeNrSizing.RemoveAt(i);
                          // Only measured spots count here. The {0,2} marker itself has 0 first
                          // and is left out of this test.
                          if (!assay.ElectrodeNrSizing.Any(x => x[0] != 0 && x[1] == 2))
                          {
                              if (assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == 2))
                              {
                                  foreach (int[] remain in assay.ElectrodeNrSizing)
                                  {
                                      if (remain[0] == 0 && remain[1] == 2)
                                      {
                                          assay.ElectrodeNrSizing.Remove(remain);
                                          break;
                                      }
                                  }
                              }
                          }
                      }

                      // Runs even when no entry for spot 2 was found, as in the example above, so
                      // the pair becomes {0,0} while the marker stays in the list.
                      assay.Electrode2Sizing = new int[2];

                  }
           
            // Runs after whichever branch was taken, and also when the colour matched neither
            // branch.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
          
        }
        /// <summary>
        /// Spot 3 version of the sizing click, with the same colour tests and removal steps as spot
        /// 1.
        /// </summary>
        private void e3Sizing_OnClick(object sender, RoutedEventArgs e)
        {
            TemperatureAssay assay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;
          
              if (Equals(e3Sizing.Background, Brushes.White))
              { assay.ElectrodeNrSizing.Add(new[] { 3, 0});
                  assay.Electrode3Sizing=new []{ 3, 0, };
              }
              else if (Equals(e3Sizing.Background.ToString(), new SolidColorBrush(FirstFloor.ModernUI.Presentation.AppearanceManager.Current.AccentColor).ToString())
      || Equals(e3Sizing.Background, Brushes.Orange) || Equals(e3Sizing.Background, Brushes.CornflowerBlue))
             

                  if (assay.ElectrodeNrSizing.Count > 0)
                  {
                      // Example: {{3,0},{5,3},{0,3}}. At i=0, {3,0} is removed. {5,3} still refers
                      // to 3, so {0,3} stays, and the list ends as {{5,3},{0,3}}.
                      for (int i = 0; i < assay.ElectrodeNrSizing.Count; i++)
                      {
                          if (assay.ElectrodeNrSizing[i][0] == 3)
                              assay.ElectrodeNrSizing.RemoveAt(i);
                          if (!assay.ElectrodeNrSizing.Any(x => x[0] != 0 && x[1] == 3))
                          {
                              if (assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == 3))
                              {
                                  foreach (int[] remain in assay.ElectrodeNrSizing)
                                  {
                                      if (remain[0] == 0 && remain[1] == 3)
                                      {
                                          assay.ElectrodeNrSizing.Remove(remain);
                                          break;
                                      }
                                  }
                              }
                          }
                      }

                      // The reset comes after the loop, so the pair property reads {0,0} even if
                      // the {0,3} marker remains in the list.
                      assay.Electrode3Sizing = new int[2];

                  }
           
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
          
        }

        /// <summary>
        /// Spot 4 version of the sizing click, with the same colour tests and removal steps as spot
        /// 1.
        /// </summary>
        private void e4Sizing_OnClick(object sender, RoutedEventArgs e)
        {
            TemperatureAssay assay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;
          
              if (Equals(e4Sizing.Background, Brushes.White))
              {
                  assay.ElectrodeNrSizing.Add(new[] {  4, 0});
                  assay.Electrode4Sizing=new []{ 4, 0, };
              }
                     else if (Equals(e4Sizing.Background.ToString(), new SolidColorBrush(FirstFloor.ModernUI.Presentation.AppearanceManager.Current.AccentColor).ToString())
      || Equals(e4Sizing.Background, Brushes.Orange) || Equals(e4Sizing.Background, Brushes.CornflowerBlue))
             

                  if (assay.ElectrodeNrSizing.Count > 0)
                  {
                      // Example of a full clean-up: {{4,0},{0,4}}. At i=0, {4,0} is removed. No
                      // measured spot refers to 4, so the first {0,4} is removed too, and the list
                      // ends empty.
                      for (int i = 0; i < assay.ElectrodeNrSizing.Count; i++)
                      {
                          if (assay.ElectrodeNrSizing[i][0] == 4)
                              assay.ElectrodeNrSizing.RemoveAt(i);
                          if (!assay.ElectrodeNrSizing.Any(x => x[0] != 0 && x[1] == 4))
                          {
                              if (assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == 4))
                              {
                                  foreach (int[] remain in assay.ElectrodeNrSizing)
                                  {
                                      if (remain[0] == 0 && remain[1] == 4)
                                      {
                                          assay.ElectrodeNrSizing.Remove(remain);
                                          break;
                                      }
                                  }
                              }
                          }
                      }

                      assay.Electrode4Sizing = new int[2];

                  }
           
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
          
        }

        /// <summary>
        /// Spot 5 version of the sizing click.
        /// </summary>
        private void e5Sizing_OnClick(object sender, RoutedEventArgs e)
        {

            TemperatureAssay assay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;
            
              if (Equals(e5Sizing.Background, Brushes.White))
              { assay.ElectrodeNrSizing.Add(new[] { 5, 0});
                  assay.Electrode5Sizing=new []{ 5, 0, };
              }
              else if (Equals(e5Sizing.Background.ToString(), new SolidColorBrush(FirstFloor.ModernUI.Presentation.AppearanceManager.Current.AccentColor).ToString())
      || Equals(e5Sizing.Background, Brushes.Orange) || Equals(e5Sizing.Background, Brushes.CornflowerBlue))
             

                  if (assay.ElectrodeNrSizing.Count > 0)
                  {
                      // Entries for other spots are never touched. With {{1,2},{5,1}}, only {5,1}
                      // is removed, and {1,2} keeps its own reference.
                      for (int i = 0; i < assay.ElectrodeNrSizing.Count; i++)
                      {
                          if (assay.ElectrodeNrSizing[i][0] == 5)
                              assay.ElectrodeNrSizing.RemoveAt(i);
                          if (!assay.ElectrodeNrSizing.Any(x => x[0] != 0 && x[1] == 5))
                          {
                              if (assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == 5))
                              {
                                  foreach (int[] remain in assay.ElectrodeNrSizing)
                                  {
                                      if (remain[0] == 0 && remain[1] == 5)
                                      {
                                          assay.ElectrodeNrSizing.Remove(remain);
                                          break;
                                      }
                                  }
                              }
                          }
                      }

                      assay.Electrode5Sizing = new int[2];

                  }
            
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
          
        }

        /// <summary>
        /// Spot 6 version of the sizing click.
        /// </summary>
        private void e6Sizing_OnClick(object sender, RoutedEventArgs e)
        {
            TemperatureAssay assay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;
           
              if (Equals(e6Sizing.Background, Brushes.White))
              { assay.ElectrodeNrSizing.Add(new[] { 6, 0});
                  assay.Electrode6Sizing= new []{6,0,};
              }  else if (Equals(e6Sizing.Background.ToString(), new SolidColorBrush(FirstFloor.ModernUI.Presentation.AppearanceManager.Current.AccentColor).ToString())
      || Equals(e6Sizing.Background, Brushes.Orange) || Equals(e6Sizing.Background, Brushes.CornflowerBlue))
             

                  if (assay.ElectrodeNrSizing.Count > 0)
                  {
                      // Same two-step pass as for spot 1: drop 6's own entry, then drop the {0,6}
                      // marker once no measured spot refers to 6.
                      for (int i = 0; i < assay.ElectrodeNrSizing.Count; i++)
                      {
                          if (assay.ElectrodeNrSizing[i][0] == 6)
                              assay.ElectrodeNrSizing.RemoveAt(i);
                          if (!assay.ElectrodeNrSizing.Any(x => x[0] != 0 && x[1] == 6))
                          {
                              if (assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == 6))
                              {
                                  foreach (int[] remain in assay.ElectrodeNrSizing)
                                  {
                                      if (remain[0] == 0 && remain[1] == 6)
                                      {
                                          assay.ElectrodeNrSizing.Remove(remain);
                                          break;
                                      }
                                  }
                              }
                          }
                      }

                      assay.Electrode6Sizing = new int[2];

                  }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
           
        }
     

        /// <summary>
        /// Starts a drag from a sizing button so it can be dropped onto another one and become that
        /// spot's reference. MouseMove fires repeatedly while the pointer moves; only a held right
        /// button starts the drag.
        /// </summary>
        private void ElectrodeSizing_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                var button = sender as Button;
                // Senders that are not Buttons are ignored.
                if (button == null) return;
                // The payload is the button's Content. The drop handlers only act on it when it is
                // a string starting with a digit, so the buttons must show their spot numbers as
                // text.
                var data = new DataObject(button.Content);       
                // DoDragDrop blocks until the drop is finished or cancelled, so the target's drop
                // handler runs inside this call.
                DragDrop.DoDragDrop(button, data, DragDropEffects.Move );
            }
        }

        /// <summary>
        /// Turns spot referenceElectrode (R) into a sizing reference. Its pair becomes {0,R}, a
        /// {0,R} marker is added to ElectrodeNrSizing if none exists, and the first entry starting
        /// with R is removed, so R no longer appears as a measured spot. Example for R=4 with
        /// {{1,4},{4,0}}: the marker is added, giving {{1,4},{4,0},{0,4}}, and then {4,0} is
        /// removed, leaving {{1,4},{0,4}}.
        /// </summary>
        private void SetReferenceElectrode(TemperatureAssay assay, int referenceElectrode)
        {
            // Only 1 to 6 have a case. Any other number leaves the assay unchanged.
            switch (referenceElectrode)
            {
                case 1:
                  // Electrode1Sizing now holds {0,1}, the same form as the list marker.
                  assay.Electrode1Sizing= new int []{ 0, 1};
                   // When no marker exists, the array just stored in Electrode1Sizing is itself
                   // added, so the list entry and the property refer to one object. If a marker is
                   // already there, for example because 1 is already another spot's reference,
                   // nothing is added.
                   if (!(assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == 1)))
                   assay.ElectrodeNrSizing.Add(assay.Electrode1Sizing);
                    // Removes the first entry whose first value is 1, which is 1's own {1,0} or
                    // {1,R}. The {0,1} marker has 0 first and stays.
                    foreach(int[] REmove in assay.ElectrodeNrSizing)
                    {
                        if (REmove[0] == 1)
                        { assay.ElectrodeNrSizing.Remove(REmove);
                            // The break ends the foreach straight after Remove, before the changed
                            // list is enumerated again.
                            break;
                        }
                        
                    }
                    break;
                // Cases 2 to 6 repeat these steps for their own spot and pair property.
                case 2:
                    assay.Electrode2Sizing=new int []{ 0, 2};
                    if (!(assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == 2)))
                   assay.ElectrodeNrSizing.Add(assay.Electrode2Sizing);
                    foreach (int[] REmove in assay.ElectrodeNrSizing)
                    {
                        if (REmove[0] == 2)
                        {
                            assay.ElectrodeNrSizing.Remove(REmove);
                            break;
                        }

                    }
                    break;
                case 3:
                    assay.Electrode3Sizing=new int []{ 0, 3};
                    if (!(assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == 3)))
                        assay.ElectrodeNrSizing.Add(assay.Electrode3Sizing);
                    foreach (int[] REmove in assay.ElectrodeNrSizing)
                    {
                        if (REmove[0] == 3)
                        {
                            assay.ElectrodeNrSizing.Remove(REmove);
                            break;
                        }

                    }
                    break;
                case 4:
                    assay.Electrode4Sizing= new int []{ 0, 4};
                    if (!(assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == 4)))
                       assay.ElectrodeNrSizing.Add(assay.Electrode4Sizing);
                          foreach (int[] REmove in assay.ElectrodeNrSizing)
                    {
                        if (REmove[0] == 4)
                        {
                            assay.ElectrodeNrSizing.Remove(REmove);
                            break;
                        }

                    }
                    break;
                case 5:
                    assay.Electrode5Sizing=new int []{ 0, 5};
                    if (!(assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == 5)))
                       assay.ElectrodeNrSizing.Add(assay.Electrode5Sizing);
                          foreach (int[] REmove in assay.ElectrodeNrSizing)
                    {
                        if (REmove[0] == 5)
                        {
                            assay.ElectrodeNrSizing.Remove(REmove);
                            break;
                        }

                    }
                    break;
                case 6:
                    assay.Electrode6Sizing= new int []{ 0, 6};
                     if (!(assay.ElectrodeNrSizing.Any(x => x[0] ==0 && x[1] == 6)))
                   assay.ElectrodeNrSizing.Add(assay.Electrode6Sizing);
                        foreach (int[] REmove in assay.ElectrodeNrSizing)
                    {
                        if (REmove[0] == 6)
                        {
                            assay.ElectrodeNrSizing.Remove(REmove);
                            break;
                        }

                    }
                    break;
            }
        }
        /// <summary>
        /// Makes the dragged spot R the reference of spot 1 in the sizing group. Nothing happens
        /// when R is 1, when R is itself measured against a reference, or when 1 already appears as
        /// anyone's reference, including its own {0,1} marker. Otherwise spot 1's entry becomes
        /// {1,R} or is added as such, R is turned into a marker by SetReferenceElectrode, and the
        /// list is assigned anew.
        /// </summary>
        private void E1Sizing_OnDrop(object sender, DragEventArgs e)
        {
            // Only the first character is used, which is enough because the button contents are
            // the single digits "1" to "6". A payload that is no string or does not start with a
            // digit, such as a file or text dropped from another application, is ignored.
            var data = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(data) || data[0] < '0' || data[0] > '9')
                return;
            char c = data[0];
            // Concatenation turns the character into a string so Convert.ToInt16 can parse it. The
            // digit test above ensures it parses to a short from 0 to 9.
            var refElectrode = Convert.ToInt16(@"" + c);
            // Records whether spot 1 already had an entry that was updated, so a new entry is
            // added only when none was found.
            bool skip = false;
          


            // Example of a rejected drop: with {{3,4},{0,4}}, dropping 3 onto spot 1 finds {3,4},
            // so 3 is measured against 4 and cannot become a reference. A marker such as {0,4} has
            // 0 first and never matches this test for any R from 1 to 9, so a spot that is already
            // a reference can serve several spots.
            if (refElectrode != 1 && !MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == refElectrode && x[1] != 0))
                if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.All(x => x[1] != 1))
                {
                    // Reached only if no entry has 1 as its second value, meaning 1 is neither a
                    // {0,1} marker nor another spot's reference. Every entry whose first value is
                    // 1 is updated.
                    for (int i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Count; i++)
                    {
                        if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][0] == 1)
                        {
                            skip = true;
                            // The entry array is changed in place, so {1,0} or an earlier {1,R'}
                            // becomes {1,R} without changing the list's order or count.
                            // Electrode1Sizing is a separate array and is set on the next line.
                            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][1] = refElectrode;
                            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode1Sizing = new []{1, refElectrode,};
                        }
                    }
                    // No spot 1 entry existed, so spot 1 joins the sizing list already paired with
                    // R.
                    if (!skip)
                    {MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new []{1, refElectrode,});
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode1Sizing = new []{1, refElectrode,};
                    }
                    // Example: {{1,0},{3,0}} with 3 dropped on spot 1 has become {{1,3},{3,0}}
                    // above. This call adds {0,3} and removes {3,0}, leaving {{1,3},{0,3}}.
                    SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay, refElectrode);
                    // The new List holds the same int[] objects; only the list object is new.
                    // Assigning it runs the property's setter, which none of the Add, Remove or
                    // in-place edits above do.
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing = new System.Collections.Generic.List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing);
                }
        
           }
    
        /// <summary>
        /// Handles the non-sizing spot 1, where only one spot is chosen at a time. A white button
        /// makes spot 1 the only entry in ElectrodeNr and clears the pairs of the other five spots.
        /// The accent colour or Orange clears only Electrode1; CornflowerBlue is not tested here,
        /// unlike in the sizing handlers.
        /// </summary>
        private void e1_OnClick(object sender, RoutedEventArgs e)
        {
            if (Equals(e1.Background, Brushes.White))
            {
                // Clearing first keeps ElectrodeNr at a single entry, whichever spot was chosen
                // before.
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNr.Clear();
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNr.Add(new[] {1, 0});
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode1 = new int [] {1,0,};
                // Every other spot's pair is reset to {0,0}, so only Electrode1 is left holding a
                // spot number.
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode2 = new int[2];
                  MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode3 = new int[2];
                  MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode4 = new int[2];
                  MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode5 = new int[2];
                 MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode6 = new int[2];
            }
            else if (Equals(e1.Background.ToString(), new SolidColorBrush(FirstFloor.ModernUI.Presentation.AppearanceManager.Current.AccentColor).ToString()) || Equals(e1.Background, Brushes.Orange))
            {
                // Only the pair is cleared; ElectrodeNr is left as it is.
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode1 = new int[2];
            }

        }

        /// <summary>
        /// Spot 2 version: a white click makes spot 2 the single choice and clears the other pairs,
        /// while the accent colour or Orange clears Electrode2 only.
        /// </summary>
        private void e2_OnClick(object sender, RoutedEventArgs e)
        {
            if (Equals(e2.Background, Brushes.White))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNr.Clear();
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNr.Add(new[] {2, 0});
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode2 = new int[] { 2, 0 };
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode1 = new int[2];
                  MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode3 = new int[2];
                  MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode4 = new int[2];
                  MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode5 = new int[2];
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode6 = new int[2];
            }

            else if (Equals(e2.Background.ToString(), new SolidColorBrush(FirstFloor.ModernUI.Presentation.AppearanceManager.Current.AccentColor).ToString()) 
                || Equals(e2.Background, Brushes.Orange))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode2 = new int[2];
            }
        }

        /// <summary>
        /// Spot 3 version of the single-spot click, with the same steps as for spot 1.
        /// </summary>
        private void e3_OnClick(object sender, RoutedEventArgs e)
        {
            if (Equals(e3.Background, Brushes.White))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNr.Clear();
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNr.Add(new int []{3,0});
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode3 = new int []{3,0,};
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode1 = new int[2];
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode2 = new int[2];
                  MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode4 = new int[2];
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode5 = new int[2];
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode6 = new int[2];
            }

            else if (Equals(e3.Background.ToString(), new SolidColorBrush(FirstFloor.ModernUI.Presentation.AppearanceManager.Current.AccentColor).ToString()) || Equals(e3.Background, Brushes.Orange))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode3 = new int[2];
            }
        }

        /// <summary>
        /// Spot 4 version of the single-spot click, with the same steps as for spot 1.
        /// </summary>
        private void e4_OnClick(object sender, RoutedEventArgs e)
        {
            if (Equals(e4.Background, Brushes.White))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNr.Clear();
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNr.Add(new[] {4,0});
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode4 = new int[]{4,0,};
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode1 = new int[2];
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode2 = new int[2];
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode3 = new int[2];
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode5 = new int[2];
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode6 = new int[2];
            }

            else if (Equals(e4.Background.ToString(), new SolidColorBrush(FirstFloor.ModernUI.Presentation.AppearanceManager.Current.AccentColor).ToString()) || Equals(e4.Background, Brushes.Orange))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode4 = new int[2];
            }
        }

        /// <summary>
        /// Spot 5 version of the single-spot click, with the same steps as for spot 1.
        /// </summary>
        private void e5_OnClick(object sender, RoutedEventArgs e)
        {
            if (Equals(e5.Background, Brushes.White))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNr.Clear();
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNr.Add(new  []{5, 0});
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode5 = new int [] { 5, 0 };
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode1 = new int[2];
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode2 = new int[2];
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode3 = new int[2];
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode4 = new int[2];
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode6 = new int[2];
            }

            else if (Equals(e5.Background.ToString(), new SolidColorBrush(FirstFloor.ModernUI.Presentation.AppearanceManager.Current.AccentColor).ToString())|| Equals(e5.Background, Brushes.Orange))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode5 = new int[2];
            }
        }

        /// <summary>
        /// Spot 6 version of the single-spot click, with the same steps as for spot 1.
        /// </summary>
        private void e6_OnClick(object sender, RoutedEventArgs e)
        {
            if (Equals(e6.Background, Brushes.White))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNr.Clear();
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNr.Add(new[] {6, 0});
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode6 = new int[] { 6, 0 };
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode1 = new int[2];
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode2 = new int[2];
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode3 = new int[2];
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode4 = new int[2];
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode5 = new int[2];
                
            }

            else if (Equals(e6.Background.ToString(), new SolidColorBrush(FirstFloor.ModernUI.Presentation.AppearanceManager.Current.AccentColor).ToString())|| Equals(e6.Background, Brushes.Orange))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode6 = new int[2];
            }
        }

        /// <summary>
        /// Marks spot electrodeNr as a sizing reference by setting its pair to {0,N} and appending
        /// a {0,N} marker. Unlike SetReferenceElectrode, it appends without first checking whether
        /// a {0,N} marker is already in the list.
        /// </summary>
        private void SetAsRefElectrode(int electrodeNr)
        {
            switch (electrodeNr)
            {
                case 1:
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode1Sizing = new[] {0, 1};
                    if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == 1))
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Remove(new[] {1, 0});
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new[] {0, 1});
                    break;
                case 2:
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode2Sizing = new[] {0, 2};
                    if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == 2))
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Remove(new[] {2, 0});
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new[] {0, 2});
                    break;
                case 3:
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode3Sizing = new[] {0, 3};
                    if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == 3))
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Remove(new[] {3, 0});
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new[] {0, 3});
                    break;
                case 4:
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode4Sizing = new[] {0, 4};
                    if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == 4))
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Remove(new[] {4, 0});
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new[] {0, 4});
                    break;
                case 5:
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode5Sizing = new[] {0, 5};
                    if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == 5))
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Remove(new[] {5, 0});
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new[] {0, 5});
                    break;
                case 6:
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode6Sizing = new[] {0, 6};
                    if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == 6))
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Remove(new[] {6, 0});
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new[] {0, 6});
                    break;
            }

        }

        /// <summary>
        /// Spot 2 version of the drop, under the same three conditions as for spot 1. Example:
        /// {{2,0},{5,0}} with 5 dropped gives {{2,5},{5,0}}; SetReferenceElectrode then adds {0,5}
        /// and removes {5,0}, leaving {{2,5},{0,5}}.
        /// </summary>
        private void E2Sizing_OnDrop(object sender, DragEventArgs e)
        {
            var data = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(data) || data[0] < '0' || data[0] > '9')
                return;
            char c = data[0];
            var refElectrode = Convert.ToInt16(@"" + c);
            bool skip = false;
          

            // Example of a shared reference: with {{1,5},{0,5}}, dropping 5 onto spot 2 passes
            // both tests and adds {2,5}. SetReferenceElectrode then neither adds a second {0,5}
            // nor finds an entry starting with 5 to remove.
            if (refElectrode != 2 && !MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == refElectrode && x[1] != 0))
                if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.All(x => x[1] != 2))
                {
                    for (int i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Count; i++)
                    {
                        if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][0] == 2)
                        {
                            skip = true;
                            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][1] = refElectrode;
                            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode2Sizing = new []{2, refElectrode,};
                        }
                    }
                    if (!skip)
                    {MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new []{2, refElectrode,});
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode2Sizing = new []{2, refElectrode,};
                    }

                    SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay, refElectrode);
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing = new System.Collections.Generic.List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing);
                }
           }
     

        /// <summary>
        /// Spot 3 version of the drop.
        /// </summary>
        private void E3Sizing_OnDrop(object sender, DragEventArgs e)
        {
            var data = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(data) || data[0] < '0' || data[0] > '9')
                return;
            char c = data[0];
            var refElectrode = Convert.ToInt16(@"" + c);
            bool skip = false;
            

            // Example of the second test failing: with {{1,3},{0,3}}, spot 3 is already spot 1's
            // reference, so nothing dropped onto spot 3 changes the list.
            if (refElectrode != 3 && !MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == refElectrode && x[1] != 0))
                if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.All(x => x[1] != 3))
                {
                    for (int i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Count; i++)
                    {
                        if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][0] == 3)
                        {
                            skip = true;
                            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][1] = refElectrode;
                            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode3Sizing = new []{3, refElectrode,};
                        }
                    }
                    if (!skip)
                    {MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new []{3, refElectrode,});
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode3Sizing = new []{3, refElectrode,};
                    }
                    SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay, refElectrode);
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing = new System.Collections.Generic.List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing);
                }
          }
  

        /// <summary>
        /// Spot 4 version of the drop.
        /// </summary>
        private void E4Sizing_OnDrop(object sender, DragEventArgs e)
        {
            var data = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(data) || data[0] < '0' || data[0] > '9')
                return;
            char c = data[0];
            var refElectrode = Convert.ToInt16(@"" + c);
            bool skip = false;
           

            // Example: with an empty list, dropping 2 onto spot 4 adds {4,2} and then the {0,2}
            // marker, giving {{4,2},{0,2}}.
            if (refElectrode != 4 && !MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == refElectrode && x[1] != 0))
                if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.All(x => x[1] != 4))
                {
                    for (int i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Count; i++)
                    {
                        if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][0] == 4)
                        {
                            skip = true;
                            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][1] = refElectrode;
                            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode4Sizing = new []{4, refElectrode,};
                        }
                    }
                    if (!skip)
                    {MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new []{4, refElectrode,});
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode4Sizing = new []{4, refElectrode,};
                    }
                    SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay, refElectrode);
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing = new System.Collections.Generic.List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing);
                }
           
        }

        /// <summary>
        /// Spot 5 version of the drop.
        /// </summary>
        private void E5Sizing_OnDrop(object sender, DragEventArgs e)
        {
            var data = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(data) || data[0] < '0' || data[0] > '9')
                return;
            char c = data[0];
            var refElectrode = Convert.ToInt16(@"" + c);
            bool skip = false;
          
            if (refElectrode != 5 && !MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == refElectrode && x[1] != 0))
                if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.All(x => x[1] != 5))
                {
                    for (int i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Count; i++)
                    {
                        if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][0] == 5)
                        {
                            skip = true;
                            // If spot 5 was already paired, say {5,1}, the entry becomes {5,R}.
                            // The old reference's {0,1} marker is not touched here.
                            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][1] = refElectrode;
                            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode5Sizing = new []{5, refElectrode,};
                        }
                    }
                    if (!skip)
                    { MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new []{5, refElectrode,});
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode5Sizing = new []{5, refElectrode,};
                    }
                    SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay, refElectrode);
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing = new System.Collections.Generic.List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing);
                }
           
        }

        /// <summary>
        /// Spot 6 version of the drop.
        /// </summary>
        private void E6Sizing_OnDrop(object sender, DragEventArgs e)
        {
            var data = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(data) || data[0] < '0' || data[0] > '9')
                return;
            char c = data[0];
            var refElectrode = Convert.ToInt16(@"" + c);
            bool skip = false;
         

            if (refElectrode != 6 && !MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == refElectrode && x[1] != 0))
                if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.All(x => x[1] != 6))
                {
                    for (int i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Count; i++)
                    {
                        if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][0] == 6)
                        {
                            skip = true;
                            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][1] = refElectrode;
                            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode6Sizing = new[] {6, refElectrode,};
                        }
                    }
                    if (!skip)
                    {MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new []{6, refElectrode,});
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode6Sizing = new []{6, refElectrode,};
                    }
                    SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay, refElectrode);
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing = new System.Collections.Generic.List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing);
                }
        
           }


        /// <summary>
        /// Click handler that shows a fixed explanation of the equilibrium and size analysis modes;
        /// it reads and changes no assay data.
        /// </summary>
        private void ShowInfoTextAnalysisModes(object sender, RoutedEventArgs e)
        {
            // Line breaks are placed by hand with \n, with two of them between the two paragraphs.
            string message = "Equilibrium analysis means that an additional measurement is performed \n" +
                             "on each of the selected spots after each analyte concentration. \n" +
                             "These stopped flow measurements can be used for an equilibrium binding analysis\n" +
                             "and also to discriminate specific from non-specific binding \n" +
                             "if at least one reference spot is selected.\n\n" +

                             "For a size analysis,the stopped flow measurements will be performed at 25°C \n" +
                             "and it is required that the running buffer is X40 or X140.\n" +
                             "Selecting several spots will increase the accuracy of the size analysis\n" +
                             "but will also increase the measurement time.";
            const string title = "Info";
            const string okButtonContent = "OK";
            // Opens a ModernUI dialog with the text, the title and one button labelled
            // okButtonContent. The result it returns is not used.
            FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage(message, title, okButtonContent);
        }
    }
}
