/*
 * Holds one province's abbreviation and name as a component with the base class's Log and
 * Resources; the constructor sets both values and the properties can replace them.
 */
using System;

namespace CALBETEC.Mercury.Common
{
  public class CanadianProvince : MercuryComponentBase
  {
      private string _abbreviation = String.Empty;
      private string _name = String.Empty;
      
      public CanadianProvince(string abbreviation, string name) 
      {
          _abbreviation = abbreviation;
          _name = name;
      }

      public string Abbreviation
      {
          get { return _abbreviation; }
          set { _abbreviation = value; }
      }

      public string Name
      {
          get { return _name; }
          set { _name = value; }
      }
  }
}
