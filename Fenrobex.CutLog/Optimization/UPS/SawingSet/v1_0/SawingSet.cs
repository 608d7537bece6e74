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
    public class SawingSet {

        /// <remarks/>
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("Sawing", IsNullable=false)]
        public Sawing[] Sawings;

        /// <remarks/>
        [XmlElementAttribute(Order=1)]
        public Settings Settings;

        /// <remarks/>
        [XmlElementAttribute("Boxes", Order=2)]
        public Boxes[] Boxes;
    }
}
