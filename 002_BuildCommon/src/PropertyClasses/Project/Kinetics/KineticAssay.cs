/*
 * Holds the editable parameters and chart data for a binding-kinetics assay, and computes
 * simulated binding curves from the constants Kd, Kon and Koff. The constructor sets defaults,
 * then calls CalculateLigandsTimePlots. That method fills one association/dissociation time course
 * per concentration, plus a sparse and a dense equilibrium binding curve, and derives axis limits
 * from them. The public properties store a value and, except Busy, raise OnPropertyChanged when it
 * changes; no setter recomputes the curves. Clone deep-copies the object by a binary serialization
 * round trip.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Build.Common.Extensions;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.Utils;
using System.Windows;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Windows.Forms;
using System.Globalization;

namespace Build.Common.PropertyClasses.Project.Kinetics
{
	/// <summary>
	/// Required by Clone's BinaryFormatter round trip; every object reachable from the fields must
	/// be serializable as well, or Serialize throws SerializationException.
	/// </summary>
	[Serializable]
    public class KineticAssay : Assay
    {

        #region Constuctors

        /// <summary>
        /// Every field is given a default before the single call to CalculateLigandsTimePlots at
        /// the end. That method reads Kd, Kon, Koff, both spacing selectors and
        /// LigantsTimePlotList, so calling it earlier would work on unset fields.
        /// </summary>
        public KineticAssay ()
        {
            // The three defaults agree with Kd = Koff / Kon: 5E-06 / 7E+7 ≈ 7.14E-14.
            _kd = 7.14E-14;
            _kon = 7E+7;
            _koff = 5E-06;
            // Display text only: nothing in this class parses values out of these entries, so
            // editing them does not change _kd, _kon or _koff.
            _proteinCollection = new ObservableCollection<string>
            { "Kd = 50 fM | Biotin - Streptavidin | Small molecule – protein: among the strongest non-covalent interactions known",
                "Kd = 1 pM | Adalimumab – hTNFa | FDA approved antibody with very high affinity for TNF alpha",
                "Kd = 1 nM | mAb – PSA | Monoclonal antibody against prostate specific antigen",
                "Kd = 5 nM | Pol 1(KF) – DNA | DNA binding protein: DNA polymerase 1 binding to dsDNA",
                "Kd = 25 nM | Acetazolamide – CAII | Strong interaction of a small molecule with a protein (carbonic anhydrase)",
                "Kd = 1 µM | Furosemide – CAII | Moderate interaction of a small molecule with a protein (carbonic anhydrase)",
                "Kd = 10 µM | Ca2+ – Calmodulin | Binding of calcium ion to a protein",
                "Kd = 50 µM | Sulpiride – CAII | Weak interaction of a small molecule with a protein (carbonic anhydrase)",
                "Kd = 1 mM | O2 – Myoglobin | Interaction of oxygen with a protein",
                "Custom..."};
            // Identical to one entry of _proteinCollection, since the selection is held as the
            // entry's text.
            _selectedProtein = "Kd = 5 nM | Pol 1(KF) – DNA | DNA binding protein: DNA polymerase 1 binding to dsDNA";
            _proteinTooltip = "one of the strongest non-covalent interactions known";
            _temperatureCollection = new ObservableCollection<string>
            { "10", "20", "25", "30", "37", "40", "50"};
            // Temperatures are kept as text. Because this default is non-null, NewTemperatureItem
            // ignores new values until the selection is cleared.
            _selectedTemperature = "10";
            // Selects the association series in CalculateLigandsTimePlots: 3, 4 or 5
            // concentrations. Any other value produces no time plots.
            _concentrationSpacing = 4;
            // Selects the equilibrium series: 7, 9 or 11 concentrations, centred on Kd.
            _concentrationSpacing2 = 9;
            // Created here because CalculateLigandsTimePlots appends to this list rather than
            // replacing it.
            _ligantsTimePlotList = new ObservableCollection<LigandsTimePlot>();
            _ligandsConcentrationPlotList = new LigandsConcentrationPlot();
            _ligandsConcentrationPlotLine = new LigandsConcentrationPlot();
            _maxX = 0;
            _stepX = 0;
            _tickCount = 0;
            _timeString = "Time [s]";
            // Only Kd starts as fixed; the calculation in this class does not read these three
            // flags.
            _konFixed = false;
            _koffFixed = false;
            _kdFixed = true;
            _concentrationTickCount = 0;
            _maxConc = 0;
            _minConc = 0;
            // Concentration inputs are stored as raw text, defaulting to "0". Only ConcNumber and
            // ConcNumber2 apply a rule, clamping at 96.
            _clow = "0";
            _chigh = "0";
            _concFactor = "0";
            _concNumber = "0";
            _clow2 = "0";
            _chigh2 = "0";
            _concFactor2 = "0";
            _concNumber2 = "0";
            _isAuto = true;
            _updateKdSliderValues = false;
            _updateKonSliderValues = false;
            _updateKoffSliderValues = false;
            _warningMessage = "";
            _warningMessage2 = "";
            _warningMessage3 = "";
            _mark = "";
            _mark2 = "";
            _mark3 = "";

            _isPumpRateOver4000 = false;
            _isPumpRate2Over4000 = false;
            _isVolumeOver5000 = false;
            _isTimeOver3days = false;

            // The warning texts are set once here. Nothing in this class sets the matching
            // Is...Over flags, so they stay false unless assigned from outside.
            _pumpRateWarning = "switchSENSE® supports pump rates up to 4000µl";
            _pumpRateWarning2 = "switchSENSE® supports pump rates up to 4000µl";
            _volumeWarning = "switchSENSE® supports up to 5000 µl sample volume per injection";
            _timeWarning = "Long equilibration time: We suggest to use a kinetic measurement instead";

			// Empty until assigned from outside this class.
			_cHighWarning = "";
			_cHighWarning2 = "";
			_cLowWarning = "";
			_cLowWarning2 = "";

			_cPointsWarning = "";
			_cPointsWarning2 = "";


			_isManualCalc = false;
			_isManualCalc2 = false;

            CalculateLigandsTimePlots();
        }

        /// <summary>
        /// Builds the curves as percentages from 0 to 100. For each association concentration c it
        /// samples a rise (1 - exp(-(Kon·c + Koff)t)) scaled by the equilibrium occupancy c/(c+Kd),
        /// then a decay by exp(-Koff·t) that starts from the last rise point. It then computes the
        /// equilibrium occupancy c/(Kd+c), both at spaced concentrations and on a fine grid. It
        /// appends to LigantsTimePlotList and overwrites ConcentrationTickCount, MaxConc and
        /// MinConc.
        /// </summary>
        private void CalculateLigandsTimePlots()
        {
            double factor = 0;
            // Shared by the association and equilibrium series; each matching branch clears it and
            // refills it.
            List<double> concentrations = new List<double>();

            // Used below as a base concentration and compared with Kd, not as a time. With the
            // default Kon of 7E+7 it is 1 / 7E+9 ≈ 1.43E-10.
            double timeAssociation = 1 / (100 * Kon);

            double timeDissociation = 0;

            //Primary screen width
            System.Windows.Forms.Screen scr = System.Windows.Forms.Screen.PrimaryScreen;
            // Tying the sample step to the pixel width gives every curve about PWidth / 2 points,
            // whatever its duration.
            Int32 PWidth = scr.Bounds.Width;

            // In the default case 1.43E-10 >= 7.14E-14, so association lasts 300 s and the series
            // is built around timeAssociation. Otherwise association lasts 1/Koff and the series
            // starts at Kd and rises.
            if (timeAssociation >= Kd)
            {
                timeDissociation = 300;
            }
            else
            {
                timeDissociation = 1 / Koff;
            }

            #region assoc.

            // Branches built on timeAssociation use exponents around zero. Branches built on Kd
            // use exponents 0 upward, so their lowest concentration equals Kd.
            if (ConcentrationSpacing == 3)
            {
                if (timeAssociation >= Kd)
                {
                    factor = 3;

                    concentrations.Clear();
                    concentrations.Add(timeAssociation * Math.Pow(factor, -1));
                    concentrations.Add(timeAssociation * Math.Pow(factor, 0));
                    concentrations.Add(timeAssociation * Math.Pow(factor, 1));
                }
                else
                {
                    factor = 3;

                    concentrations.Clear();
                    concentrations.Add(Kd * Math.Pow(factor, 0));
                    concentrations.Add(Kd * Math.Pow(factor, 1));
                    concentrations.Add(Kd * Math.Pow(factor, 2));
                }
                // Whenever ConcentrationSpacing2 is 7, 9 or 11, the equilibrium branch below
                // overwrites this tick count.
                ConcentrationTickCount = 4;
            }
            else if (ConcentrationSpacing == 4)
            {
                if (timeAssociation >= Kd)
                {
                    // Default case (spacing 4, factor 2.5): 1.43E-10 times 2.5^-2, 2.5^-1, 1 and
                    // 2.5 gives about 2.3E-11, 5.7E-11, 1.43E-10 and 3.6E-10.
                    factor = 2.5;

                    concentrations.Clear();
                    concentrations.Add(timeAssociation * Math.Pow(factor, -2));
                    concentrations.Add(timeAssociation * Math.Pow(factor, -1));
                    concentrations.Add(timeAssociation * Math.Pow(factor, 0));
                    concentrations.Add(timeAssociation * Math.Pow(factor, 1));

                }
                else
                {
                    factor = 2.5;

                    concentrations.Clear();
                    concentrations.Add(Kd * Math.Pow(factor, 0));
                    concentrations.Add(Kd * Math.Pow(factor, 1));
                    concentrations.Add(Kd * Math.Pow(factor, 2));
                    concentrations.Add(Kd * Math.Pow(factor, 3));
                }
                ConcentrationTickCount = 6;
            }
            else if (ConcentrationSpacing == 5)
            {
                if (timeAssociation >= Kd)
                {
                    factor = 2;

                    concentrations.Clear();
                    concentrations.Add(timeAssociation * Math.Pow(factor, -2));
                    concentrations.Add(timeAssociation * Math.Pow(factor, -1));
                    concentrations.Add(timeAssociation * Math.Pow(factor, 0));
                    concentrations.Add(timeAssociation * Math.Pow(factor, 1));
                    concentrations.Add(timeAssociation * Math.Pow(factor, 2));
                }
                else
                {
                    factor = 2;

                    concentrations.Clear();
                    concentrations.Add(Kd * Math.Pow(factor, 0));
                    concentrations.Add(Kd * Math.Pow(factor, 1));
                    concentrations.Add(Kd * Math.Pow(factor, 2));
                    concentrations.Add(Kd * Math.Pow(factor, 3));
                    concentrations.Add(Kd * Math.Pow(factor, 4));
                }
                ConcentrationTickCount = 8;
            }

            // Saved because timeDissociation is reassigned to the dissociation duration inside the
            // loop and must be restored for each concentration's association phase.
            double associationDuration = timeDissociation;
            int i = 0;
            for (i = 0; i < concentrations.Count; i++)
            {
                // Observed rate of approach to equilibrium. It is negative, so Math.Exp(k * x)
                // falls from 1 toward 0 as x grows.
                double k = -(Kon * concentrations[i] + Koff);

                LigandsTimePlot ligandsTimePlot = new LigandsTimePlot();

                // Formatted with the invariant culture so the label always uses a dot separator,
                // e.g. "1.4E-10".
                ligandsTimePlot.Concentration = concentrations[i].ToString("0.0E+00", CultureInfo.InvariantCulture);
                // Both phases of one concentration take the palette colour at index i, so they
                // draw in the same colour.
                ligandsTimePlot.ColorForOverlayAss = ColorsPaletteForOverlay.GetColor(i);
                ligandsTimePlot.ColorForOverlayDis = ColorsPaletteForOverlay.GetColor(i);
                double x = 0; //t in  1 - Math.Exp(k * t)
                timeDissociation = associationDuration;
                // Example: 300 s on a 1920-pixel-wide screen gives a step of 0.3125 s and 960
                // association samples.
                double timeStep = (timeDissociation / PWidth) * 2;
                double timeOld = 0;

                // x and timeOld advance together. Sampling stops once timeOld reaches the
                // duration, so the last point lies just below it. A non-positive duration would
                // leave the list empty, and the Last() calls below would throw
                // InvalidOperationException.
                while (timeOld < timeDissociation) //t in  1 - Math.Exp(k * t)
                {
                    LigantsTimeItem ligandTimeItem = new LigantsTimeItem();

                    ligandTimeItem.Time = x;
                    // Occupancy at time x, approaching c/(c+Kd) as x grows. For the default lowest
                    // concentration 2.3E-11 with Kd 7.14E-14, that limit is about 99.7%.
                    ligandTimeItem.Ligands = concentrations[i] / (concentrations[i] + Kd) * (1 - (Math.Exp(k * x))) * 100; // from 0 - 1 to 0 - 100 by multi with 100
                    ligandsTimePlot.LigantsTimeListAss.Add(ligandTimeItem);

                    x = x + timeStep;
                    timeOld += timeStep;
                }

                //DISSOCIATION

                double timeLigand = ligandsTimePlot.LigantsTimeListAss.Last().Time;

                // The decay starts from the final association point's time and level, so the two
                // phases join without a gap.
                double ligand = ligandsTimePlot.LigantsTimeListAss.Last().Ligands;

                // Cleared for each concentration. The duration chosen below depends only on Koff,
                // so every concentration takes the same branch.
                WarningMessage2 = "";
				
				// Chooses the dissociation duration from Koff alone. Default Koff 5E-06: 1500·Koff
				// = 0.0075, 0.0075^-0.75 ≈ 39.2, and 4 / 40.2 ≈ 0.0994. Dividing by Koff gives
				// about 19,900 s, which is under the 21,600 s (6 h) limit, so this branch is
				// taken.
				if (4 / (1 + Math.Pow(1500 * Koff, -0.75)) * (1 / Koff) < 21600)
				{
					timeDissociation = 4 / (1 + Math.Pow(1500 * Koff, -0.75)) * (1 / Koff);

					timeStep = (timeDissociation / PWidth) * 2;
				}
				else
				{
					// Only slower off-rates reach here. If exp(-21600·Koff) < 0.9, the signal
					// falls by more than 10% within 6 h, so 6 h is used.
					if (Math.Exp(-21600 * Koff) < 0.9)
					{
						timeDissociation = 21600;
						timeStep = (timeDissociation / PWidth) * 2;
					}
					else
					{
						// exp(-0.105) ≈ 0.90, so 0.105 / Koff is the time to about a 10% drop. It
						// is used when that time is under 36,000 s (10 h).
						if (0.105 / Koff < 36000)
						{
							timeDissociation = 0.105 / Koff;
							timeStep = (timeDissociation / PWidth) * 2;
						}
						else
						{
							timeDissociation = 36000;
							timeStep = (timeDissociation / PWidth) * 2;

							// exp(-0.051) ≈ 0.95. If even a 5% drop takes longer than 10 h, the
							// warning text and the "!" mark are set.
							if (0.051 / Koff > 36000)
							{
								Mark2 = "!";
								WarningMessage2 = "Warning: signal change below 5% within 10h!";
							}
						}
					}


				}
				
                timeOld = 0;
                // In every branch, duration / step equals PWidth / 2. The decay therefore gets as
                // many samples as a full association curve, e.g. 960 on a 1920-pixel screen.
                for (int j = 0; j < timeDissociation / timeStep; j++)
                {

                    LigantsTimeItem ligandTimeItem = new LigantsTimeItem();

                    ligandTimeItem.Time = timeLigand + timeOld;
                    // The /100 and *100 cancel, leaving the last association level times
                    // exp(-Koff·t), with t measured from the start of dissociation.
                    ligandTimeItem.Ligands = (ligand / 100) * Math.Exp(-Koff * timeOld) * 100;

                    ligandsTimePlot.LigantsTimeListDis.Add(ligandTimeItem);

                    timeOld += 1 * timeStep;
                }

                // Appended, not replaced: each call adds its plots after any already in the list.
                LigantsTimePlotList.Add(ligandsTimePlot);
            }
            #endregion


            #region equ.

            LigandsConcentrationPlot concPlot = new LigandsConcentrationPlot();

            // The equilibrium series is symmetric around Kd, with Kd itself as the middle point.
            // The default of 9 with factor 3 runs from Kd/81 to 81·Kd.
            if (ConcentrationSpacing2 == 7)
            {
                factor = 3.5;

                concentrations.Clear();
                concentrations.Add(Kd * Math.Pow(factor, -3));
                concentrations.Add(Kd * Math.Pow(factor, -2));
                concentrations.Add(Kd * Math.Pow(factor, -1));
                concentrations.Add(Kd * Math.Pow(factor, 0));
                concentrations.Add(Kd * Math.Pow(factor, 1));
                concentrations.Add(Kd * Math.Pow(factor, 2));
                concentrations.Add(Kd * Math.Pow(factor, 3));
                // These tick counts (4, 6 or 8) replace those set by the association branch above.
                ConcentrationTickCount = 4;
            }
            else if (ConcentrationSpacing2 == 9)
            {
                factor = 3;

                concentrations.Clear();
                concentrations.Add(Kd * Math.Pow(factor, -4));
                concentrations.Add(Kd * Math.Pow(factor, -3));
                concentrations.Add(Kd * Math.Pow(factor, -2));
                concentrations.Add(Kd * Math.Pow(factor, -1));
                concentrations.Add(Kd * Math.Pow(factor, 0));
                concentrations.Add(Kd * Math.Pow(factor, 1));
                concentrations.Add(Kd * Math.Pow(factor, 2));
                concentrations.Add(Kd * Math.Pow(factor, 3));
                concentrations.Add(Kd * Math.Pow(factor, 4));
                ConcentrationTickCount = 6;
            }
            else if (ConcentrationSpacing2 == 11)
            {
                factor = 2.5;

                concentrations.Clear();
                concentrations.Add(Kd * Math.Pow(factor, -5));
                concentrations.Add(Kd * Math.Pow(factor, -4));
                concentrations.Add(Kd * Math.Pow(factor, -3));
                concentrations.Add(Kd * Math.Pow(factor, -2));
                concentrations.Add(Kd * Math.Pow(factor, -1));
                concentrations.Add(Kd * Math.Pow(factor, 0));
                concentrations.Add(Kd * Math.Pow(factor, 1));
                concentrations.Add(Kd * Math.Pow(factor, 2));
                concentrations.Add(Kd * Math.Pow(factor, 3));
                concentrations.Add(Kd * Math.Pow(factor, 4));
                concentrations.Add(Kd * Math.Pow(factor, 5));
                ConcentrationTickCount = 8;
            }

            int i1 = 0;
            for (i1 = 0; i1 < concentrations.Count; i1++)
            {
                LigandsConcentrationItem ligandsItem = new LigandsConcentrationItem();
                ligandsItem.Concentration = concentrations[i1];
                // Percent of binding sites occupied at equilibrium; exactly 50 when the
                // concentration equals Kd.
                ligandsItem.Ligands = concentrations[i1] / (Kd + concentrations[i1]) * 100;

                concPlot.LigandsConcentrationList.Add(ligandsItem);
            }
            // A new object each call, so the reference differs and the setter always raises its
            // notification.
            LigandsConcentrationPlotList = concPlot;

            //generate equ. points from lowest to highest concentration
            LigandsConcentrationPlot concPlot2 = new LigandsConcentrationPlot();
            // First and Last require a non-empty list. It is empty only when neither spacing
            // selector matches a branch, and then both calls throw InvalidOperationException.
            double minC2 = concentrations.First();
            double maxC2 = concentrations.Last();
            // 10,000 equal steps give a smooth curve of about 10,000 points. With the default
            // series the step is (81 - 1/81)·Kd / 10000 ≈ 0.0081·Kd.
            double range2 = (maxC2 - minC2) / 10000.0;

            for (double y = minC2; y <= maxC2; y += range2)
            {
                LigandsConcentrationItem ligandsItem2 = new LigandsConcentrationItem();
                ligandsItem2.Concentration = y;
                ligandsItem2.Ligands = y / (Kd + y) * 100;

                concPlot2.LigandsConcentrationList.Add(ligandsItem2);
            }

            LigandsConcentrationPlotLine = concPlot2;
            #endregion


            // Pads the axis 10% beyond the sparse series on each side. The defaults give 0.9·Kd/81
            // to 1.1·81·Kd ≈ 89.1·Kd. If the series is empty, the previous limits are kept.
            if (LigandsConcentrationPlotList.LigandsConcentrationList.Count > 0)
            {
                MaxConc = 1.1 * LigandsConcentrationPlotList.LigandsConcentrationList.Max(x => x.Concentration);
                MinConc = 0.9 * LigandsConcentrationPlotList.LigandsConcentrationList.Min(x => x.Concentration);
            }
        }


		/// <summary>
		/// Like every notifying property here, the setter raises OnPropertyChanged with its own
		/// name only when the stored value differs, so assigning the same value again raises
		/// nothing.
		/// </summary>
		public bool IsManualCalc
		{
			get
			{
				return _isManualCalc;
			}
			set
			{
				if (_isManualCalc != value)
				{
					_isManualCalc = value;
					OnPropertyChanged("IsManualCalc");
				}
			}
		}

		public bool IsManualCalc2
		{
			get
			{
				return _isManualCalc2;
			}
			set
			{
				if (_isManualCalc2 != value)
				{
					_isManualCalc2 = value;
					OnPropertyChanged("IsManualCalc2");
				}
			}
		}

		public bool IsTimeOver3Days
		{
			get
			{
				return _isTimeOver3days;
			}
			set
			{
				if (_isTimeOver3days != value)
				{
					_isTimeOver3days = value;
					OnPropertyChanged("IsTimeOver3Days");
				}
			}
		}

		public string TimeWarning
		{
			get
			{
				return _timeWarning;
			}
			set
			{
				if (_timeWarning != value)
				{
					_timeWarning = value;
					OnPropertyChanged("TimeWarning");
				}
			}
		}

		public string CLowWarning
		{
			get
			{
				return _cLowWarning;
			}
			set
			{
				if (_cLowWarning != value)
				{
					_cLowWarning = value;
					OnPropertyChanged("CLowWarning");
				}
			}
		}

		public string CLowWarning2
		{
			get
			{
				return _cLowWarning2;
			}
			set
			{
				if (_cLowWarning2 != value)
				{
					_cLowWarning2 = value;
					OnPropertyChanged("CLowWarning2");
				}
			}
		}

		public string CPointsWarning
		{
			get
			{
				return _cPointsWarning;
			}
			set
			{
				if (_cPointsWarning != value)
				{
					_cPointsWarning = value;
					OnPropertyChanged("CPointsWarning");
				}
			}
		}

		public string CPointsWarning2
		{
			get
			{
				return _cPointsWarning2;
			}
			set
			{
				if (_cPointsWarning2 != value)
				{
					_cPointsWarning2 = value;
					OnPropertyChanged("CPointsWarning2");
				}
			}
		}

		public string CHighWarning
		{
			get
			{
				return _cHighWarning;
			}
			set
			{
				if (_cHighWarning != value)
				{
					_cHighWarning = value;
					OnPropertyChanged("CHighWarning");
				}
			}
		}

		public string CHighWarning2
		{
			get
			{
				return _cHighWarning2;
			}
			set
			{
				if (_cHighWarning2 != value)
				{
					_cHighWarning2 = value;
					OnPropertyChanged("CHighWarning2");
				}
			}
		}

        public string VolumeWarning
        {
            get
            {
                return _volumeWarning;
            }
            set
            {
                if (_volumeWarning != value)
                {
                    _volumeWarning = value;
                    OnPropertyChanged("VolumeWarning");
                }
            }
        }

        public string PumpRateWarning
        {
            get
            {
                return _pumpRateWarning;
            }
            set
            {
                if (_pumpRateWarning != value)
                {
                    _pumpRateWarning = value;
                    OnPropertyChanged("PumpRateWarning");
                }
            }
        }

        public string PumpRateWarning2
        {
            get
            {
                return _pumpRateWarning2;
            }
            set
            {
                if (_pumpRateWarning2 != value)
                {
                    _pumpRateWarning2 = value;
                    OnPropertyChanged("PumpRateWarning2");
                }
            }
        }

        public bool IsVolumeOver5000
        {
            get
            {
                return _isVolumeOver5000;
            }
            set
            {
                if (_isVolumeOver5000 != value)
                {
                    _isVolumeOver5000 = value;
                    OnPropertyChanged("IsVolumeOver5000");
                }
            }
        }

        public bool IsPumpRate2Over4000
        {
            get
            {
                return _isPumpRate2Over4000;
            }
            set
            {
                if (_isPumpRate2Over4000 != value)
                {
                    _isPumpRate2Over4000 = value;
                    OnPropertyChanged("IsPumpRate2Over4000");
                }
            }
        }

        public bool IsPumpRateOver4000
        {
            get
            {
                return _isPumpRateOver4000;
            }
            set
            {
                if (_isPumpRateOver4000 != value)
                {
                    _isPumpRateOver4000 = value;
                    OnPropertyChanged("IsPumpRateOver4000");
                }
            }
        }

        public string Mark
        {
            get
            {
                return _mark;
            }
            set
            {
                if (_mark != value)
                {
                    _mark = value;
                    OnPropertyChanged("Mark");
                }
            }
        }

        /// <summary>
        /// Set to "!" by CalculateLigandsTimePlots, together with WarningMessage2, when a 5% decay
        /// would take longer than 10 h.
        /// </summary>
        public string Mark2
        {
            get
            {
                return _mark2;
            }
            set
            {
                if (_mark2 != value)
                {
                    _mark2 = value;
                    OnPropertyChanged("Mark2");
                }
            }
        }

        public string Mark3
        {
            get
            {
                return _mark3;
            }
            set
            {
                if (_mark3 != value)
                {
                    _mark3 = value;
                    OnPropertyChanged("Mark3");
                }
            }
        }

        public string WarningMessage
        {
            get
            {
                return _warningMessage;
            }
            set
            {
                if (_warningMessage != value)
                {
                    _warningMessage = value;
                    OnPropertyChanged("WarningMessage");
                }
            }
        }

        /// <summary>
        /// Written by CalculateLigandsTimePlots: cleared for each concentration, then filled when
        /// even a 10 h dissociation cannot show a 5% drop.
        /// </summary>
        public string WarningMessage2
        {
            get
            {
                return _warningMessage2;
            }
            set
            {
                if (_warningMessage2 != value)
                {
                    _warningMessage2 = value;
                    OnPropertyChanged("WarningMessage2");
                }
            }
        }

        public string WarningMessage3
        {
            get
            {
                return _warningMessage3;
            }
            set
            {
                if (_warningMessage3 != value)
                {
                    _warningMessage3 = value;
                    OnPropertyChanged("WarningMessage3");
                }
            }
        }

        public bool UpdateKdSliderValues
		{
			get
			{
				return _updateKdSliderValues;
			}
			set
			{
				if (_updateKdSliderValues != value)
				{
					_updateKdSliderValues = value;
					OnPropertyChanged("UpdateKdSliderValues");
				}
			}
		}

		public bool UpdateKonSliderValues
		{
			get
			{
				return _updateKonSliderValues;
			}
			set
			{
				if (_updateKonSliderValues != value)
				{
					_updateKonSliderValues = value;
					OnPropertyChanged("UpdateKonSliderValues");
				}
			}
		}

		public bool UpdateKoffSliderValues
		{
			get
			{
				return _updateKoffSliderValues;
			}
			set
			{
				if (_updateKoffSliderValues != value)
				{
					_updateKoffSliderValues = value;
					OnPropertyChanged("UpdateKoffSliderValues");
				}
			}
		}

		/// <summary>
		/// Written twice in each calculation. When ConcentrationSpacing2 is 7, 9 or 11, the
		/// equilibrium branch's value is the one that remains.
		/// </summary>
		public int ConcentrationTickCount
		{
			get
			{
				return _concentrationTickCount;
			}
			set
			{
				if (_concentrationTickCount != value)
				{
					_concentrationTickCount = value;
					OnPropertyChanged("ConcentrationTickCount");
				}
			}
		}

		public int TickCount
		{
			get
			{
				return _tickCount;
			}
			set
			{
				if (_tickCount != value)
				{
					_tickCount = value;
					OnPropertyChanged("TickCount");
				}
			}
		}


		public bool IsAuto
		{
			get
			{
				return _isAuto;
			}
			set
			{
				if (_isAuto != value)
				{
					_isAuto = value;
					OnPropertyChanged("IsAuto");
				}
			}
		}


		public string ProteinTooltip
		{
			get
			{
				return _proteinTooltip;
			}
			set
			{
				if (_proteinTooltip != value)
				{
					_proteinTooltip = value;
					OnPropertyChanged("ProteinTooltip");
				}
			}
		}


		public string TimeString
		{
			get
			{
				return _timeString;
			}
			set
			{
				if (_timeString != value)
				{
					_timeString = value;
					OnPropertyChanged("TimeString");
				}
			}
		}

		public double StepX
		{
			get
			{
				return _stepX;
			}
			set
			{
				if (_stepX != value)
				{
					_stepX = value;
					OnPropertyChanged("StepX");
				}
			}
		}

		public double MaxX
		{
			get
			{
				return _maxX;
			}
			set
			{
				if (_maxX != value)
				{
					_maxX = value;
					OnPropertyChanged("MaxX");
				}
			}
		}

		/// <summary>
		/// Set by CalculateLigandsTimePlots from the largest sparse equilibrium concentration times
		/// 1.1; MinConc uses the smallest times 0.9.
		/// </summary>
		public double MaxConc
		{
			get
			{
				return _maxConc;
			}
			set
			{
				if (_maxConc != value)
				{
					_maxConc = value;
					OnPropertyChanged("MaxConc");
				}
			}
		}

		public double MinConc
		{
			get
			{
				return _minConc;
			}
			set
			{
				if (_minConc != value)
				{
					_minConc = value;
					OnPropertyChanged("MinConc");
				}
			}
		}


		/// <summary>
		/// Compares by reference, so assigning a different collection with the same items still
		/// raises the notification.
		/// </summary>
		public ObservableCollection<LigandsTimePlot> LigantsTimePlotList
		{
			get
			{
				return _ligantsTimePlotList;
			}
			set
			{
				if (value != _ligantsTimePlotList)
				{
					_ligantsTimePlotList = value;
					OnPropertyChanged("LigantsTimePlotList");
				}
			}
		}


		/// <summary>
		/// Holds the sparse equilibrium points, one per concentration in the series.
		/// LigandsConcentrationPlotLine holds the dense curve across the same range.
		/// </summary>
		public LigandsConcentrationPlot LigandsConcentrationPlotList
		{
			get
			{
				return _ligandsConcentrationPlotList;
			}
			set
			{
				if (value != _ligandsConcentrationPlotList)
				{
					_ligandsConcentrationPlotList = value;
					OnPropertyChanged("LigandsConcentrationPlotList");
				}
			}
		}

		public LigandsConcentrationPlot LigandsConcentrationPlotLine
		{
			get
			{
				return _ligandsConcentrationPlotLine;
			}
			set
			{
				if (value != _ligandsConcentrationPlotLine)
				{
					_ligandsConcentrationPlotLine = value;
					OnPropertyChanged("LigandsConcentrationPlotLine");
				}
			}
		}

        /// <summary>
        /// Read only by CalculateLigandsTimePlots, so changing it does not by itself rebuild the
        /// plots.
        /// </summary>
        public int ConcentrationSpacing
		{
			get
			{
				return _concentrationSpacing;
			}
			set
			{
				if (value != _concentrationSpacing)
				{
					_concentrationSpacing = value;
					OnPropertyChanged("ConcentrationSpacing");
				}
			}
		}

		public int ConcentrationSpacing2
		{		
			get
			{
				return _concentrationSpacing2;
			}
			set
			{
				if (value != _concentrationSpacing2)
				{
					_concentrationSpacing2 = value;
					OnPropertyChanged("ConcentrationSpacing2");
				}
			}
		}

		public ObservableCollection<string> ProteinCollection
		{
			get { return _proteinCollection; }
			set
			{
				if (value != _proteinCollection)
				{
					_proteinCollection = value;
					OnPropertyChanged("ProteinCollection");
				}
			}
		}

		/// <summary>
		/// Changing the selection does not update Kd, Kon, Koff or ProteinTooltip in this class.
		/// </summary>
		public string SelectedProtein
		{
			get { return _selectedProtein; }
			set
			{
				if (value != _selectedProtein)
				{
					_selectedProtein = value;
					OnPropertyChanged("SelectedProtein");
				}
			}
		}

		public ObservableCollection<string> TemperatureCollection
		{
			get { return _temperatureCollection; }
			set
			{
				if (value != _temperatureCollection)
				{
					_temperatureCollection = value;
					OnPropertyChanged("TemperatureCollection");
				}
			}
		}

		public string SelectedTemperature
		{
			get { return _selectedTemperature; }
			set
			{
				if (value != _selectedTemperature)
				{
					_selectedTemperature = value;
					OnPropertyChanged("SelectedTemperature");
				}
			}
		}

		/// <summary>
		/// Write-only. It adds a typed temperature only while SelectedTemperature is null, and
		/// ignores null or empty text. The item is added to the existing collection in place, so
		/// the ObservableCollection raises its own change event, not a TemperatureCollection
		/// notification. Duplicates are not checked.
		/// </summary>
		public string NewTemperatureItem
		{
			set
			{
				if (SelectedTemperature != null)
					return;

				if (!string.IsNullOrEmpty(value))
				{
					_temperatureCollection.Add(value);
					SelectedTemperature = value;
				}
			}

		}

		/// <summary>
		/// Stored as given. Setting Kd does not adjust Kon or Koff here and does not recompute the
		/// curves.
		/// </summary>
		public double Kd
		{
			get
			{
				return _kd;
			}
			set
			{
				if (value != _kd)
				{
					_kd = value;
					OnPropertyChanged("Kd");
				}
			}
		}

		public double Kon
		{
			get
			{
				return _kon;
			}
			set
			{
				if (value != _kon)
				{
					_kon = value;
					OnPropertyChanged("Kon");
				}
			}
		}


		/// <summary>
		/// Per second, matching the "Time [s]" axis text; used as the decay rate in the
		/// dissociation curves and in choosing their duration.
		/// </summary>
		public double Koff
		{
			get
			{
				return _koff;
			}
			set
			{
				if (value != _koff)
				{
					_koff = value;
					OnPropertyChanged("Koff");
				}
			}
		}

		/// <summary>
		/// Compares with the getter, which reads the same field, so the behaviour matches the other
		/// setters.
		/// </summary>
		public bool KdFixed
		{
			get { return _kdFixed; }
			set
			{
				if (value != KdFixed)
				{
					_kdFixed = value;
					OnPropertyChanged("KdFixed");
				}

			}
		}

		public bool KonFixed
		{
			get { return _konFixed; }
			set
			{
				if (value != KonFixed)
				{
					_konFixed = value;
					OnPropertyChanged("KonFixed");
				}

			}
		}

		public bool KoffFixed
		{
			get { return _koffFixed; }
			set
			{
				if (value != KoffFixed)
				{
					_koffFixed = value;
					OnPropertyChanged("KoffFixed");
				}

			}
		}


		/// <summary>
		/// Raw text with no parsing or validation, unlike ConcNumber.
		/// </summary>
		public string Clow 
        {
            get
            {
                return _clow;
            }
            set
            {
                if (value != _clow)
                {
                    _clow = value;
                    OnPropertyChanged("Clow");
                }
            }
        }

        public string Clow2
        {
            get
            {
                return _clow2;
            }
            set
            {
                if (value != _clow2)
                {
                    _clow2 = value;
                    OnPropertyChanged("Clow2");
                }
            }
        }

		public string Chigh {
			get
			{
				return _chigh;
			}
			set
			{
				if (value != _chigh)
				{
					_chigh = value;
					OnPropertyChanged("Chigh");
				}
			}
		}

		public string Chigh2
		{
			get
			{
				return _chigh2;
			}
			set
			{
				if (value != _chigh2)
				{
					_chigh2 = value;
					OnPropertyChanged("Chigh2");
				}
			}
		}
		public string ConcFactor 
        {
			get
			{
				return _concFactor;
			}
			set
			{
				if (value != _concFactor)
				{
					_concFactor = value;
					OnPropertyChanged("ConcFactor");
				}
			}
		}
		public string ConcFactor2
		{
			get
			{
				return _concFactor2;
			}
			set
			{
				if (value != _concFactor2)
				{
					_concFactor2 = value;
					OnPropertyChanged("ConcFactor2");
				}
			}
		}

		/// <summary>
		/// Integer text above 96 is stored as "96", so "120" becomes "96". Integers up to 96,
		/// negatives included, and text that does not parse, such as "abc", are stored unchanged.
		/// The notification fires whenever the incoming text differs from the stored text, even if
		/// clamping leaves the stored value as it was, e.g. "200" arriving when "96" is stored.
		/// </summary>
		public string ConcNumber {
			get
			{
				return _concNumber;
			}
			set
			{
				if (value != _concNumber)
				{
					int x;
					if (int.TryParse(value, out x))
					{
						if (x > 96)
						{
							_concNumber = "96";
						}
						else
						{
							_concNumber = value;
						}
					}
					else
					{
						_concNumber = value;
					}

					OnPropertyChanged("ConcNumber");
				}
			}
		}

		/// <summary>
		/// Same clamping rule as ConcNumber, applied to its own field.
		/// </summary>
		public string ConcNumber2
		{
			get
			{
				return _concNumber2;
			}
			set
			{
				if (value != _concNumber2)
				{
					int x;
					if (int.TryParse(value, out x))
					{
						if (x > 96)
						{
							_concNumber2 = "96";
						}
						else
						{
							_concNumber2 = value;
						}
					}
					else
					{
						_concNumber2 = value;
					}

					OnPropertyChanged("ConcNumber2");
				}
			}
		}

		

		/// <summary>
		/// Auto-property with no change notification, unlike the other properties in this class.
		/// </summary>
		public bool Busy
		{
			get;
			set;
		}

		/// <summary>
		/// Declared with new, so a call through a base-class reference does not reach this method.
		/// It serializes this object and everything reachable from its fields into memory, then
		/// deserializes them as a deep copy whose collections and plots are separate objects.
		/// Deserialization does not run the constructor, so the curves are copied as they are, not
		/// recalculated.
		/// </summary>
		public new object Clone()
		{
			BinaryFormatter binFormatter = new BinaryFormatter();
			MemoryStream mStream = new MemoryStream();
			binFormatter.Serialize(mStream, this);
			// Rewinds the stream so Deserialize reads from the start of what Serialize just wrote.
			mStream.Position = 0;
			return binFormatter.Deserialize(mStream);
		}

        #endregion

        #region Private Members
        /// <summary>
        /// Kon multiplies a concentration and Koff stands alone in the rate Kon·c + Koff, so Kon is
        /// per concentration per second and Koff per second.
        /// </summary>
        private double _kd;
        private double _kon;
        private double _koff;

        private ObservableCollection<string> _proteinCollection;
        private string _selectedProtein;
        private string _proteinTooltip;

        private ObservableCollection<string> _temperatureCollection;
        private string _selectedTemperature;

        /// <summary>
        /// 3, 4 or 5 for the association series and 7, 9 or 11 for the equilibrium series; other
        /// values match no branch.
        /// </summary>
        private int _concentrationSpacing;
        private int _concentrationSpacing2;
       
        /// <summary>
        /// Curve data filled by CalculateLigandsTimePlots; the two concentration plots are replaced
        /// on each call, while the time plot list is appended to.
        /// </summary>
        private ObservableCollection<LigandsTimePlot> _ligantsTimePlotList;
        private LigandsConcentrationPlot _ligandsConcentrationPlotList;
        private LigandsConcentrationPlot _ligandsConcentrationPlotLine;
        /// <summary>
        /// Start at 0 and are not computed anywhere in this class.
        /// </summary>
        private double _maxX;
        private double _stepX;
        private int _tickCount;
        private string _timeString;
        /// <summary>
        /// Axis tick count for concentrations, set by whichever spacing branch ran last.
        /// </summary>
        private int _concentrationTickCount;
        private double _maxConc;
        private double _minConc;

		/// <summary>
		/// Stored flags only; the calculation here does not read them.
		/// </summary>
		private bool _kdFixed;
		private bool _konFixed;
		private bool _koffFixed;

        /// <summary>
        /// Raw text inputs; only the two concentration-count fields are clamped, at 96.
        /// </summary>
        private string _clow;
		private string _chigh;
		private string _concFactor;
		private string _concNumber;

        private string _clow2;
        private string _chigh2;
        private string _concFactor2;
        private string _concNumber2;
        private bool _isAuto;

        private bool _updateKdSliderValues;
        private bool _updateKonSliderValues;
        private bool _updateKoffSliderValues;

        private string _warningMessage;
        private string _warningMessage2;
        private string _warningMessage3;

        private string _mark;
        private string _mark2;
        private string _mark3;

        /// <summary>
        /// Flags paired with the fixed warning texts; nothing in this class sets them after
        /// construction.
        /// </summary>
        private bool _isPumpRateOver4000;
        private bool _isPumpRate2Over4000;
        private bool _isVolumeOver5000;
        private bool _isTimeOver3days;

        private string _pumpRateWarning;
        private string _pumpRateWarning2;
        private string _volumeWarning;

		private string _cHighWarning;
		private string _cHighWarning2;

        private string _timeWarning;

		private string _cLowWarning;
		private string _cPointsWarning;

		private string _cLowWarning2;
		private string _cPointsWarning2;


		private bool _isManualCalc;
		private bool _isManualCalc2;

        #endregion
    }
}
