/*
 * Holds a product's prices, pass flags and limits as an XML-serializable record. BoardFlexi reads
 * PriceMiddle, PriceSide, their W variants and MaxRounding from it. CloneProduct builds a new
 * instance copying all eleven properties, including ID even though XML omits it.
 */
using System;
using System.Xml.Serialization;
using Fenrobex.CutLog.Helpers;
using Fenrobex.CutLog.Optimization.UPS.SawingSet.v1_0;


namespace Fenrobex.CutLog.Optimization
{
    [Serializable]
    [XmlRoot("Product")]
    public class Product
    {
        // Public variables for serialization 
        /// <summary>
        /// Database id of product
        /// </summary>
        [XmlIgnore]
        public long ID { get; set; }

        [XmlElement("Comment")]
        public string Comment { get; set; }

        [XmlAttribute("FirstPass")]
        public bool FirstPass { get; set; }

        [XmlAttribute("SecondPass")]
        public bool SecondPass { get; set; }

        [XmlAttribute("Middle")]
        public bool Middle { get; set; }

        [XmlAttribute("PriceMiddle")]
        public double PriceMiddle { get; set; }

        [XmlAttribute("PriceMiddleW")]
        public double PriceMiddleW { get; set; }

        [XmlAttribute("PriceSide")]
        public double PriceSide { get; set; }

        [XmlAttribute("PriceSideW")]
        public double PriceSideW { get; set; }

        /// <summary>
        /// The XML attribute spells Heartwood differently from the property name, so renaming
        /// either one changes the stored files.
        /// </summary>
        [XmlAttribute("HeartwoodAreaRequired")]
        public double HeartWoodAreaRequired { get; set; }

        /// <summary>
        /// BoardFlexi divides this by MainToLength to compare it with radii; zero makes any surplus
        /// fail CountRounding.
        /// </summary>
        [XmlAttribute("MaxRounding")]
        public double MaxRounding { get; set; }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances.
        /// </summary>
        public Product() { }

        /// <summary>
        /// A field-by-field copy, so changes to the copy do not reach this instance.
        /// </summary>
        public Product CloneProduct()
        {
            return new Product
            {
                Comment = this.Comment,
                FirstPass = this.FirstPass,
                SecondPass = this.SecondPass,
                Middle = this.Middle,
                PriceMiddle = this.PriceMiddle,
                PriceMiddleW = this.PriceMiddleW,
                PriceSide = this.PriceSide,
                PriceSideW = this.PriceSideW,
                HeartWoodAreaRequired = this.HeartWoodAreaRequired,
                ID = this.ID,
                MaxRounding = this.MaxRounding
            };
        }
    }
}
