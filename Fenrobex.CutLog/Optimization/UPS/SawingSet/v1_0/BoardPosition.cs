using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Fenrobex.CutLog.Optimization.UPS.SawingSet.v1_0
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.fenrobex.example/xsd/LogSawing_v1.0.xsd")]
    public enum BoardPosition {
        
        /// <remarks/>
        Middle,
    }
}
