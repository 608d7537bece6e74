using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Xml.Serialization;

// 
// Dieser Quellcode wurde automatisch generiert von xsd, Version=2.0.50727.42.
// 

namespace Fenrobex.CutLog.Optimization.UPS.SawingSet.v1_0
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.fenrobex.example/xsd/LogSawing_v1.0.xsd")]
    [XmlRootAttribute(Namespace="http://www.fenrobex.example/xsd/LogSawing_v1.0.xsd", IsNullable=false)]
    [Obfuscation(Exclude = true)]
    public class Log {
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double Curvature;
        
        /// <remarks/>
        [XmlAttributeAttribute(DataType="NCName")]
        public string Group;

        /// <remarks/>
        [XmlAttributeAttribute(DataType = "NCName")]
        public string MiddleBoard;

        /// <remarks/>
        [XmlAttributeAttribute()]
        public double Length;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double Sed;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double SedInStock;
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool SedInStockSpecified;
        
        /// <remarks/>
        [XmlAttributeAttribute(DataType="NCName")]
        public string Species;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double Taper;

        /// <remarks/>
        [XmlAttributeAttribute()]
        public double DecreaseSED;

        /// <remarks/>
        [XmlAttributeAttribute()]
        public double Volume;
    }
}
