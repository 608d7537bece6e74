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
    public class Results {
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double ChipsVolume;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double ChipsYield;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double ChipsPrice;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double SawdustVolume;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double SawdustYield;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double SawdustPrice;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double TimberPrice;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double TimberVolume;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public double Yield;
    }
}
