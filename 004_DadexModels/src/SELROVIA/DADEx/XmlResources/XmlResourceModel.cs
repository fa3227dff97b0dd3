/*
 * Picks language-specific embedded XML resources for one device and keeps a lazily built loader
 * for each kind of data. Each loader property builds its loader on first access from a resource
 * name made of the prefix, a data kind and a language suffix. When no resource with that suffix
 * exists, a default suffix is used instead. Measure data is keyed by a bare language code, while
 * controls, fuels and media use the full culture string. UpdateWithResourceControlAttributes
 * merges resource control data into a caller's control list.
 */
using DadexModels.XmlResources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xml2CSharp;

namespace SELROVIA.DADEx.XmlResources
{
    public class XmlResourceModel:XmlResourceBaseModel
    {
        /// <summary>
        /// Language suffix as passed in, possibly with underscores; CountryExtension converts them.
        /// </summary>
        private string _extension;

        protected XmlResourceLoader<UnitData> _unitLoader;
        protected XmlResourceLoader<MeasureData> _measureLoader;
        protected XmlResourceLoader<Controls> _controlLoader;
        protected XmlResourceLoader<Fuels> _fuelLoader;
        protected XmlResourceLoader<Fuels> _mediaLoader;
        private XmlResourceLoader<CymemexToSELROVIAControlData> _cymemexToSELROVIAControls;
        /// <summary>
        /// Fallback suffix used when no measure data resource exists for the chosen language code.
        /// </summary>
        private readonly string _defaultMeasureDataExtension = "en";
        /// <summary>
        /// Fallback suffix for controls, fuels and media when no resource exists for the culture.
        /// </summary>
        private readonly string _defaultExtension = "en-GB";

        public XmlResourceModel(string extension)
        {
            Extension = extension;
        }

        public string Extension
        {
            get
            {
                return _extension;
            }
            private set
            {
                SetExtension(value);
            }
        }

        /// <summary>
        /// Changing the extension drops the cached measure, control and fuel loaders so they reload
        /// in the new language. Unit, media and Cymemex loaders are kept, because unit and Cymemex names
        /// carry no language and media is not reset here.
        /// </summary>
        private void SetExtension(string extension)
        {
            if (_extension != extension)
            {
                _extension = extension;
                _measureLoader = null;
                _controlLoader = null;
                _fuelLoader = null;
            }
        }

        /// <summary>
        /// Turns a culture such as "de_CH" into "de-CH" to match the hyphenated resource names.
        /// </summary>
        private string CountryExtension()
        {
            return Extension.Replace("_", "-");
        }
        
        /// <summary>
        /// Reduces the culture to a language code by case-sensitive substring tests in a fixed
        /// order, and the first match wins. For example, "de-NL" contains both "de" and "nl" but
        /// yields "de", because "de" is tested first. Anything that matches none of the codes
        /// becomes "en".
        /// </summary>
        private string MeasureDataExtension()
        {
            string extension = CountryExtension();
            if (extension.Contains("cs"))
            {
                extension = "cs";
            }
            else if (extension.Contains("en"))
            {
                extension = "en";
            }
            else if (extension.Contains("de"))
            {
                extension = "de";
            }
            else if (extension.Contains("fr"))
            {
                extension = "fr";
            }
            else if (extension.Contains("it"))
            {
                extension = "it";
            }
            else if (extension.Contains("sl"))
            {
                extension = "sl";
            }
            else if (extension.Contains("nl"))
            {
                extension = "nl";
            }
            else if (extension.Contains("ja"))
            {
                extension = "ja";
            }
            else if (extension.Contains("tr"))
            {
                extension = "tr";
            }
            else
            {
                extension = "en";
            }
            return extension;
        }

        /// <summary>
        /// Reports whether the assembly holds a resource with exactly this name; a lookup that
        /// throws counts as absent.
        /// </summary>
        private bool DoesResourceExist(string ResourceName)
        {
            try
            {
                var resource = typeof(XmlResourceBaseModel).GetTypeInfo().Assembly.GetManifestResourceStream(ResourceName);
                if (resource != null)
                {
                    return true;
                }
            }
            catch
            {
                {
                    return false;
                }
            }
            return false;
        }

        public XmlResourceLoader<UnitData> UnitLoader
        {
            // Unit data always comes from one fixed resource name, whatever the Extension.
            get { return _unitLoader ?? (_unitLoader = new XmlResourceLoader<UnitData>(_path + "UnitData-int.xml")); }
        }

        protected string MeasureLoaderName()
        {
            return GetMeasureResourceName("MeasureData");
        }

        protected string ControlLoaderName()
        {
            return GetResourceName("Controls");
        }

        protected string FuelLoaderName()
        {
            return GetResourceName("Fuel");
        }

        /// <summary>
        /// Media is read from the "Medium" resources but deserialized with the same Fuels type as
        /// fuels.
        /// </summary>
        protected string MediaLoaderName()
        {
            return GetResourceName("Medium");
        }

        private string GetResourceName(string resource)
        {
            return GetRecourceName(resource, CountryExtension(), _defaultExtension);
        }

        private string GetMeasureResourceName(string resource)
        {
            return GetRecourceName(resource, MeasureDataExtension(), _defaultMeasureDataExtension);
        }

        /// <summary>
        /// Builds prefix, kind, "-", suffix and ".xml", for example
        /// "DadexModels.XmlResources.Controls-de-CH.xml". If that name is absent, it returns the
        /// default-suffix name without checking that it exists. A missing fallback therefore leaves
        /// the loader's XMLFields at its default.
        /// </summary>
        private string GetRecourceName(string resource, string extension, string defaultExtension)
        {
            var name = _path + resource + "-" + extension + ".xml";
            if (!DoesResourceExist(name))
            {
                return _path + resource + "-" + defaultExtension + ".xml";
            }
            return name;
        }

        public XmlResourceLoader<MeasureData> MeasureLoader
        {
            get { return _measureLoader ?? (_measureLoader = new XmlResourceLoader<MeasureData>(MeasureLoaderName())); }
        }

        public virtual XmlResourceLoader<Controls> ControlLoader
        {
            get { return _controlLoader ?? (_controlLoader = new XmlResourceLoader<Controls>(ControlLoaderName())); }
        }

        /// <summary>
        /// Rebuilds the list as the resource's control number 0 followed by each incoming control
        /// that matches, by Number, a resource entry with a nonzero ValueID. Before it is added,
        /// each match gets that entry's Id, Number, NumberSpecified and ReferenceValue. Unmatched
        /// controls are dropped. Example: incoming 3 and 7, where the resource has 3 with ValueID 5
        /// and 7 with ValueID 0, gives [resource 0, control 3]. A null or empty input leaves the
        /// reference unchanged. If the resource has no number 0, the first element is null.
        /// </summary>
        public void UpdateWithResourceControlAttributes(ref Controls controls)
        {
            var newControls = new List<ControlsControl>
            { ControlLoader.XMLFields.Control.FirstOrDefault(c => c.Number == 0) };
            if (controls != null && controls.Control != null && controls.Control.Length > 0)
            {
                foreach (var ctrl in controls.Control)
                {
                    var ctrlResource = ControlLoader.XMLFields.Control.FirstOrDefault(c => c.Number == ctrl.Number);
                    if (ctrlResource != null && ctrlResource.ValueID != 0)
                    {
                        ctrl.Id = ctrlResource.Id;
                        ctrl.Number = ctrlResource.Number;
                        ctrl.NumberSpecified = ctrlResource.NumberSpecified;
                        ctrl.ReferenceValue = ctrlResource.ReferenceValue;
                        newControls.Add(ctrl);
                    }
                }
                controls = new Controls { Control = newControls.ToArray() };
            }
        }

        public  XmlResourceLoader<Fuels> FuelLoader
        {
            get { return _fuelLoader ?? (_fuelLoader = new XmlResourceLoader<Fuels>(FuelLoaderName())); }
        }
        public XmlResourceLoader<Fuels> MediaLoader
        {
            get { return _mediaLoader ?? (_mediaLoader = new XmlResourceLoader<Fuels>(MediaLoaderName())); }
        }

        public XmlResourceLoader<Xml2CSharp.Fuels> FuelOrMediumLoader(int fuelNumber)
        {
            // Numbers below 100 select the fuel loader; 100 and above select the media loader.
            return fuelNumber < 100 ? FuelLoader : MediaLoader;
        }
        /// <summary>
        /// Searches only the fuel list, matching ValueID, and returns null when nothing matches;
        /// media entries are not searched.
        /// </summary>
        public Xml2CSharp.Fuel GetFuelFor(int fuelNr)
        {
            return FuelLoader.XMLFields.Fuel.FirstOrDefault(f => f.ValueID == fuelNr);
        }

        public XmlResourceLoader<CymemexToSELROVIAControlData> CymemexToSELROVIAControls
        {
            // Fixed resource name that Extension does not affect.
            get { return _cymemexToSELROVIAControls ?? (_cymemexToSELROVIAControls = new XmlResourceLoader<CymemexToSELROVIAControlData>(_path + "CymemexMeasuretypes.xml")); }
        }
    }
}
