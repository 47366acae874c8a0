/*
 * Holds the XPDL redefinable header for XmlSerializer. Author, version, codepage, country key and
 * responsibles are child elements, and the publication status is an attribute. There is no logic
 * here. PublicationStatus and PublicationStatusSpecified follow the serializer's Specified pattern
 * for an optional value-type member.
 */
namespace Belbeto.XPDL.Standard
{
    using System;
    using System.Xml.Serialization;

    [Serializable, XmlRoot(Namespace="http://www.wfmc.org/2002/XPDL1.0", IsNullable=false), XmlType(AnonymousType=true, Namespace="http://www.wfmc.org/2002/XPDL1.0")]
    public class RedefinableHeader
    {
        private Author authorField;
        private Version versionField;
        private Codepage codepageField;
        private Countrykey countrykeyField;
        private Responsibles responsiblesField;
        private RedefinableHeaderPublicationStatus publicationStatusField;
        /// <summary>
        /// Backs PublicationStatusSpecified. It is false by default, so a new header writes no
        /// PublicationStatus attribute until the flag is set to true.
        /// </summary>
        private bool publicationStatusFieldSpecified;

        public Author Author
        {
            get
            {
                return this.authorField;
            }
            set
            {
                this.authorField = value;
            }
        }

        public Version Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        public Codepage Codepage
        {
            get
            {
                return this.codepageField;
            }
            set
            {
                this.codepageField = value;
            }
        }

        public Countrykey Countrykey
        {
            get
            {
                return this.countrykeyField;
            }
            set
            {
                this.countrykeyField = value;
            }
        }

        public Responsibles Responsibles
        {
            get
            {
                return this.responsiblesField;
            }
            set
            {
                this.responsiblesField = value;
            }
        }

        /// <summary>
        /// As an enum this always holds a value. It is written only while
        /// PublicationStatusSpecified is true, and on reading XmlSerializer sets that flag when the
        /// attribute is present.
        /// </summary>
        [XmlAttribute]
        public RedefinableHeaderPublicationStatus PublicationStatus
        {
            get
            {
                return this.publicationStatusField;
            }
            set
            {
                this.publicationStatusField = value;
            }
        }

        /// <summary>
        /// XmlIgnore keeps the flag out of the XML; the serializer finds it only through its name
        /// pattern.
        /// </summary>
        [XmlIgnore]
        public bool PublicationStatusSpecified
        {
            get
            {
                return this.publicationStatusFieldSpecified;
            }
            set
            {
                this.publicationStatusFieldSpecified = value;
            }
        }
    }
}
