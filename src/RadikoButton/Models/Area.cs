/*
 * Holds one area record read from an XML element and raises change notifications through
 * NotifyPropertyBase when Id, Name or LocalName change. LoadFromXml reads the element's children
 * in the element's own namespace, putting AsciiName into Name and Name into LocalName.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Zenvovan.Toolkit.MVC;

namespace Zenvovan.RadikoButton.Models
{
	public class Area : NotifyPropertyBase
	{
		private string _id;
		private string _name;
		private string _localName;

		public string Id
		{
			get { return _id; }
			set
			{
				if (_id != value)
				{
					_id = value;
					SendPropertyChanged("Id");
				}
			}
		}
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    SendPropertyChanged("Name");
                }
            }
        }
        public string LocalName
        {
            get { return _localName; }
            set
            {
                if (_localName != value)
                {
                    _localName = value;
                    SendPropertyChanged("LocalName");
                }
            }
        }
	
		public int Sort
		{
			// Orders areas by the number inside the Id: "JP13" becomes "13" and then 13.
			get { return int.Parse(Id.Replace("JP", "")); }
		}

        public static Area LoadFromXml(XElement xroot)
        {
            var ns = xroot.Name.Namespace;
            // A missing child element leaves that property null, since casting a null XElement to
            // string gives null.
            var area = new Area()
            {
                Id = (string)xroot.Element(ns+"Id"),
                Name = (string)xroot.Element(ns + "AsciiName"),
                LocalName = (string)xroot.Element(ns + "Name"),
            };
            return area;
        }
	}
}
