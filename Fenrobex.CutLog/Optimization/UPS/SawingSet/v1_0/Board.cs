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
    public class Board {
        
        /// <remarks/>
        [XmlAttributeAttribute(DataType="NCName")]
        public string Size;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double Length;

        /// <remarks/>
        [XmlAttributeAttribute()]
        public BoardPosition Position;

        /// <remarks/>
        [XmlAttributeAttribute()]
        public double Thickness;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double ThicknessI;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double Width;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double WidthI;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double Volume;

        /// <remarks/>
        [XmlAttributeAttribute()]
        public double VolumeI;

        /// <remarks/>
        [XmlAttributeAttribute()]
        public decimal BoardPrice;
    }
}
