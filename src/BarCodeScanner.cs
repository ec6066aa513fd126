/*
 * Splits a scanned string into a two-character type prefix and a value, then checks and normalizes
 * the value according to the prefix. All parsing happens once in the constructor, and the getters
 * and ToXmlString only read the result. The private helpers read and rewrite _barCodeValue in
 * place, so the order in which they are called matters. Input that fails a check falls back to the
 * unknown type, with the whole original string as its value.
 */
using System;
using System.Xml;

namespace CALBETEC.Mercury.Common
{
  public class BarCodeScanner
  {
    private string _fullBarCode;
    private string _barCodeType;
    private string _barCodeValue;
    /// <summary>
    /// Receives the parsed number for the three numeric types, and is set to zero when parsing
    /// fails.
    /// </summary>
    private int _barCodeValueInt;
    
    public BarCodeScanner(string barCode)
    {
      _fullBarCode = barCode;

      // Null becomes empty so that the length check below can run, and both cases end as unknown.
      if (null == _fullBarCode || _fullBarCode.Length == 0)
      {
        _fullBarCode = string.Empty;
      }

      // the string needs a bar code type and something for the value
      // so minimum length is three
      if (_fullBarCode.Length < 3)
      {
        setBarCodeUnknown();
        return;
      }
      
      // For example, "OR000123/45" gives type "OR" and value "000123/45".
      _barCodeType = _fullBarCode.Substring(0, 2);
      _barCodeValue = _fullBarCode.Substring(2);

      switch (_barCodeType)
      {
        case BarCodeType.CustomerAccountBarCodeType:
          // can't think of any validation to do right now, leave as is
          break;
        case BarCodeType.OrderBarCodeType:
          if (isOrderFormat())
          {
            removeLeftPadZeros();
          }
          else
          {
            setBarCodeUnknown();
          }
          break;
        case BarCodeType.EmployeeBarCodeType:
        case BarCodeType.DeliveryStatusBarCodeType:
        case BarCodeType.DesignStatusBarCodeType:
          // Parsing and then printing the number drops leading zeros, so "EM0042" yields the value
          // "42".
          if (int.TryParse(_barCodeValue, out _barCodeValueInt))
          {
            _barCodeValue = _barCodeValueInt.ToString();
          }
          else
          {
            setBarCodeUnknown();
          }
          break;
        // setBarCodeUnknown runs first so that isOrderFormat tests the whole string; "00123/4" has
        // no known prefix and becomes type "OR" with value "123/4".
        default:
          setBarCodeUnknown();
          if (isOrderFormat())
          {
            _barCodeType = BarCodeType.OrderBarCodeType;
            removeLeftPadZeros();
          }
          break;
      }
    }
    
    public string GetBarCodeType()
    {
      return _barCodeType;
    }
    
    public string GetBarCodeValue()
    {
      return _barCodeValue;
    }

    // get the xml representation of bar code 
    public string ToXmlString()
    {
      XmlDocument doc = new XmlDocument();
      // Create the root element
      XmlElement barCodeElement = doc.CreateElement("MercuryBarCode");

      // Add the attribute
      XmlAttribute attr = doc.CreateAttribute("BAR_CODE_TYPE");
      attr.Value = _barCodeType;
      barCodeElement.Attributes.Append(attr);

      attr = doc.CreateAttribute("BAR_CODE_VALUE");
      attr.Value = _barCodeValue;
      barCodeElement.Attributes.Append(attr);

      // Only the element's markup is returned, for example <MercuryBarCode BAR_CODE_TYPE="OR"
      // BAR_CODE_VALUE="123/45" />, and the element is never attached to doc.
      return barCodeElement.OuterXml;
    }
    
    /// <summary>
    /// True only when the current value has exactly one slash and both sides parse as long; result
    /// is scratch, and only the parse outcome counts.
    /// </summary>
    private bool isOrderFormat()
    {
      bool isValidOrderFormat = false;
      string[] orderParts = _barCodeValue.Split('/');
      
      if (orderParts.Length == 2)
      {
        long result = 0;

        if (long.TryParse(orderParts[0], out result) && long.TryParse(orderParts[1], out result))
        {
          isValidOrderFormat = true;
        }
      }
      
      return isValidOrderFormat;
    }

    private void removeLeftPadZeros()
    {
      // Finds the first nonzero digit; index 0 means there are no leading zeros and -1 means there
      // is no such digit, and both leave the value unchanged.
      int index = _barCodeValue.IndexOfAny(new char[]{'1','2','3','4','5','6','7','8','9'});
      
      if(index > 0)
      {
        _barCodeValue = _barCodeValue.Substring(index);
      }
    }
    private void setBarCodeUnknown()
    {
      // set the type to unknown
      _barCodeType = BarCodeType.UnknownBarCodeType;
      // give back the original value, could cause problem if not valid number
      _barCodeValue = _fullBarCode;
    }
  }
  
  
  public static class BarCodeType
  {
    public const string OrderBarCodeType = "OR";
    public const string EmployeeBarCodeType = "EM";
    public const string CustomerAccountBarCodeType = "CA";
    public const string DeliveryStatusBarCodeType = "DL";
    public const string DesignStatusBarCodeType = "DS";
    public const string UnknownBarCodeType = "UN";

    /// <summary>
    /// Maps a prefix to its display name, and "UN", null or any unlisted code gives "Unknown".
    /// </summary>
    public static string GetBarCodeTypeName(string barCodeType)
    {
      switch (barCodeType)
      {
        case OrderBarCodeType:
          return "Order";
        case EmployeeBarCodeType:
          return "Employee";
        case CustomerAccountBarCodeType:
          return "Customer Account";
        case DeliveryStatusBarCodeType:
          return "Delivery Status";
        case DesignStatusBarCodeType:
          return "Design Status";
      }

      return "Unknown";
    }
  }
}
