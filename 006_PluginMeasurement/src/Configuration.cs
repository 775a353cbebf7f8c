/*
 * Holds the measurement settings for XmlSerializer: global options plus a list of named sets
 * (Config). Each set holds zoom levels (ConfigValues), and each level pairs a name with a
 * dots-per-unit scale and a length unit. The selected level of a set is not written as an object.
 * It is stored by name through SelectedZoomFactorName and looked up again in ZoomValues.
 * DotsPerUnit and Unit on a set forward to its selected level, and fall back to the first level
 * when none is selected. The selected set at the top level is not serialized, and removing it
 * moves the selection to the first remaining set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using UnitsNet.Units;

namespace PluginMeasurement
{
    public class Configuration
    {
        #region MeasurementConfigSection

        /// <summary>
        /// Not serialized, so after loading it stays null until a caller assigns a set.
        /// </summary>
        [XmlIgnore]
        public Config SelectedConfiguration { get; set; }
        public List<Config> Configurations { get; set; }

        private volatile int _decimalPlanes = 2;
        public int DecimalPlaces 
        {
            get { return _decimalPlanes; } 
            // Values below 2 are raised to 2: setting 0 stores 2, setting 4 stores 4.
            set { _decimalPlanes = Math.Max(2, value); }
        }

        public bool NegativeAngles { get; set; }

        public int MaxScalingWidth { get; set; }

        public Configuration()
        {
            Configurations = new List<Config>();
            SelectedConfiguration = null;
        } 
        #endregion

        public Config AddConfiguration()
        {
            // Named from the current count, so with three sets the new one is "Config3"; after a
            // removal a name can repeat, and nothing here selects the new set.
            Config newConfig = new Config("Config" + Configurations.Count.ToString());
            Configurations.Add(newConfig);
            return newConfig;
        }

        public Config AddConfiguration(Config c)
        {
            // The copy has its own ConfigValues objects; see Config(Config).
            Config newConfig = new Config(c);
            Configurations.Add(newConfig);
            return newConfig;
        }

        /// <summary>
        /// A set not in the list is ignored. If the removed set was selected, the first remaining
        /// set becomes selected, or null when none remain.
        /// </summary>
        public void RemoveConfiguration(Config c)
        {
            if (Configurations.Contains(c))
            {
                Configurations.Remove(c);

                if (c == SelectedConfiguration)
                {
                    if (Configurations.Count > 0)
                    {
                        SelectedConfiguration = Configurations[0];
                    }
                    else
                    {
                        SelectedConfiguration = null;
                    }
                }
            }
        }

        #region Configuration Object
        /// <summary>
        /// One zoom level. Only a change of Name raises PropertyChanged; DotsPerUnit and Unit are
        /// plain auto-properties.
        /// </summary>
        public class ConfigValues
        {
            public event PropertyChangedEventHandler PropertyChanged;
            private string _name;
            
            
            public float DotsPerUnit
            {
                get;
                set;
            }

            public LengthUnit Unit
            {
                get;
                set;
            }

            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    if (_name != value)
                    {
                        _name = value;
                        OnPropertyChanged("Name");
                    }
                }
            }
            
            /// <summary>
            /// Parameterless constructor, as XmlSerializer requires.
            /// </summary>
            public ConfigValues()
            {
            }
            
            public ConfigValues(ConfigValues c)
            {
                Overwrite(c);
            }

            public void Overwrite(ConfigValues c)
            {
                // Assigning Name raises PropertyChanged on this object when the copied name
                // differs.
                Name = c.Name;
                DotsPerUnit = c.DotsPerUnit;
                Unit = c.Unit;
            }

            public override string ToString()
            {
                return Name;
            }

            protected void OnPropertyChanged(PropertyChangedEventArgs e)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, e);
                }
            }
            protected void OnPropertyChanged(string propertyName)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
        }

        public class Config : System.ComponentModel.INotifyPropertyChanged
        {
            private string _name;
            
            private List<ConfigValues> _zoomValues = new List<ConfigValues>();
            
            private ConfigValues _SelectedZoomFactor;

            public event PropertyChangedEventHandler PropertyChanged;
            
            public override string ToString()
            {
                return _name;
            }

            /// <summary>
            /// Used by XmlSerializer; the list starts empty and no level is selected.
            /// </summary>
            public Config()
            {
            }
            
            public Config(string name)
            {
                _name = name;
                _zoomValues = new List<ConfigValues>();
                // A new set starts with one "1x" level at 100 dots per millimeter, already
                // selected.
                ConfigValues v = new ConfigValues() { Name = "1x", DotsPerUnit = 100, Unit = LengthUnit.Millimeter };
                _zoomValues.Add(v);
                SelectedZoomFactor = v;
            }
            
            public Config(Config c)
            {
                _name = c.Name;
                _zoomValues = new List<ConfigValues>();
                // Each level is copied, so editing a level's scale changes only one set; the copy
                // of the selected level is selected.
                _zoomValues.AddRange(c._zoomValues.Select(v => new ConfigValues(v)));
                // Picks the copy at the same index as the source's selection: if c selects its
                // second level, the copy selects its own second level.
                _SelectedZoomFactor = c.SelectedZoomFactor == null ? null : _zoomValues[c._zoomValues.IndexOf(c.SelectedZoomFactor)];
            }

            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    if (_name != value)
                    {
                        _name = value;
                        OnPropertyChanged("Name");
                    }
                }
            }

            public List<ConfigValues> ZoomValues
            {
                get
                {
                    return _zoomValues;
                }
                set
                {
                    _zoomValues = value;
                    // Selects the first level when none is selected; an empty list makes First
                    // throw InvalidOperationException.
                    UpdateSelectedZoomFactor();
                }
            }

            [XmlIgnore]
            public ConfigValues SelectedZoomFactor
            {
                get
                {
                    return _SelectedZoomFactor;
                }
                
                set
                {
                    // Null, or a level that is not in the list, is ignored, so the selection keeps
                    // its previous value.
                    if (value != null && _zoomValues.Contains(value))
                    {
                        _SelectedZoomFactor = value;
                    }
                }
            }

            [XmlElement(ElementName = "SelectedZoomFactor")]
            public string SelectedZoomFactorName
            {
                get
                {
                    // Ensures a selection, defaulting to the first level, before its name is read
                    // for serialization.
                    UpdateSelectedZoomFactor();
                    return _SelectedZoomFactor.Name;
                }
                set
                {
                    // Takes the first level with a matching name, so duplicate names resolve to
                    // the earliest. An unknown or null name leaves the selection unchanged.
                    ConfigValues v = _zoomValues.FirstOrDefault(D => D.Name == value);
                    if (value != null && v != null)
                    {
                        _SelectedZoomFactor = v;
                    }
                }
            }

            public void AddZoomFactor(ConfigValues v)
            {
                // Adds the level without selecting it; the same object can be added twice.
                _zoomValues.Add(v);
            }
            
            public void RemoveZoomFactor(ConfigValues c)
            {
                if (_zoomValues.Contains(c))
                {
                    _zoomValues.Remove(c);

                    // When the removed level was selected, the first remaining level takes its
                    // place.
                    if (c == SelectedZoomFactor)
                    {
                        if (_zoomValues.Count > 0)
                        {
                            SelectedZoomFactor = _zoomValues[0];
                        }
                        else
                        {
                            SelectedZoomFactor = null;
                        }
                    }
                }
            }

            /// <summary>
            /// Reads and writes the selected level object itself. With "1x" at 100 and "2x" at 200
            /// and "2x" selected, the getter returns 200, and setting 150 changes that entry in
            /// ZoomValues.
            /// </summary>
            public float DotsPerUnit
            {
                get { UpdateSelectedZoomFactor(); return _SelectedZoomFactor.DotsPerUnit; }
                set { UpdateSelectedZoomFactor(); _SelectedZoomFactor.DotsPerUnit = value; }
            }

            public LengthUnit Unit
            {
                get { UpdateSelectedZoomFactor(); return _SelectedZoomFactor.Unit; }
                set { UpdateSelectedZoomFactor(); _SelectedZoomFactor.Unit = value; }
            }

            protected void OnPropertyChanged(PropertyChangedEventArgs e)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, e);
                }
            }
            protected void OnPropertyChanged(string propertyName)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Lazy fallback to the first level; LINQ First throws InvalidOperationException when
            /// the list is empty.
            /// </summary>
            private void UpdateSelectedZoomFactor()
            {
                if (_SelectedZoomFactor == null)
                {
                    _SelectedZoomFactor = _zoomValues.First();
                }
            }
        }
        #endregion
    }
}
