using System.Xml.Serialization;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public partial class MeasureData {
    
    private MeasureDataMeasurement[] measurementField;
    
    [System.Xml.Serialization.XmlElementAttribute("Measurement")]
    public MeasureDataMeasurement[] Measurement {
        get {
            return this.measurementField;
        }
        set {
            this.measurementField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class MeasureDataMeasurement:SELROVIA.DADEx.Interface.ISelection {
    private string _unit;
    private bool _isUnitAvailable;
    
    private string nameField;
    
    private int numberField;
    
    private bool numberFieldSpecified;

    public bool IsAddItem
    {
        get { return false; }
    }

    [System.Xml.Serialization.XmlAttribute()]
    public string Unit
    {
        get
        {
            return this._unit;
        }
        set
        {
            this._unit = value;
        }
    }
    [System.Xml.Serialization.XmlAttribute()]
    public bool IsUnitAvailable
    {
        get
        {
            return this._isUnitAvailable;
        }
        set
        {
            this._isUnitAvailable = value;
        }
    }
    
    public string Name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int Number {
        get {
            return this.numberField;
        }
        set {
            this.numberField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool NumberSpecified {
        get {
            return this.numberFieldSpecified;
        }
        set {
            this.numberFieldSpecified = value;
        }
    }
    [System.Xml.Serialization.XmlIgnore]
    public int ValueID => this.Number;

    [System.Xml.Serialization.XmlIgnore]
    public int O2Ref { get; set; }
    [System.Xml.Serialization.XmlIgnore]
    public bool IsO2RefAvailable => false;
}
