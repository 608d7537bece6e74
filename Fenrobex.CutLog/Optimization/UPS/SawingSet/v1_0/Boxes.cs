using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Xml.Serialization;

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
    public class Boxes {
    }
}
