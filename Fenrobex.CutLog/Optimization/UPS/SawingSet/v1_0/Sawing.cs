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
    public class Sawing {

        /// <remarks/>
        [XmlElementAttribute(Order=0)]
        public Log Log;

        /// <remarks/>
        [XmlElementAttribute(DataType="base64Binary", Order=1)]
        public byte[] Pattern;

        /// <remarks/>
        [XmlElementAttribute(Order=2)]
        public Results Results;

        /// <remarks/>
        [XmlArrayAttribute(Order=3)]
        [XmlArrayItemAttribute("Board", IsNullable=false)]
        public Board[] Boards;

        [XmlIgnoreAttribute()]
        public int SawingID { get; set; }
    }
}
