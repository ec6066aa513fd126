/*
 * Holds a fixed list of Canadian province and territory codes, filled once by the constructor, and
 * answers lookups by abbreviation. The typed Add, Remove, IndexOf and indexer wrap the base
 * class's untyped List, so entries come back as CanadianProvince through a cast. FindProvince
 * scans the list and IsCanadian builds on it, while IsQuebec compares strings directly.
 */
using System;

namespace CALBETEC.Mercury.Common
{
  public class CanadianProvinceCollection : MercuryCollectionBase
  {
      public CanadianProvinceCollection() 
      { 
          Load(); 
      }

      public void Add(CanadianProvince canadianProvince) 
      {
          List.Add(canadianProvince); 
      }

      public void Remove(CanadianProvince value) 
      {
          List.Remove(value); 
      }

      public int IndexOf(CanadianProvince value) 
      {
          return List.IndexOf(value); 
      }

      public CanadianProvince this[int index]
      {
          get { return (CanadianProvince)List[index]; }
          set { List[index] = value; }
      }

      /// <summary>
      /// Fifteen entries, where "PQ" and "NF" sit beside "QC" and "NL" so that either code of each
      /// pair is found.
      /// </summary>
      private void Load()
      {
          Log.Write(LogLevel.Debug, "Creating Canadian province objects");

          Add(new CanadianProvince("AB", "ALBERTA"));
          Add(new CanadianProvince("BC", "BRITISH COLUMBIA"));
          Add(new CanadianProvince("MB", "MANITOBA"));
          Add(new CanadianProvince("NB", "NEW BRUNSWICK"));
          Add(new CanadianProvince("NL", "NEWFOUNDLAND"));
          Add(new CanadianProvince("NT", "NORTHWEST TERRITORY"));
          Add(new CanadianProvince("NS", "NOVA SCOTIA"));
          Add(new CanadianProvince("NU", "NUNAVAT"));
          Add(new CanadianProvince("ON", "ONTARIO"));
          Add(new CanadianProvince("PE", "PRINCE EDWARD ISLAND"));
          Add(new CanadianProvince("QC", "QUEBEC"));
          Add(new CanadianProvince("SK", "SASKATCHEWAN"));
          Add(new CanadianProvince("YT", "YUKON"));
          Add(new CanadianProvince("PQ", "QUEBEC"));
          Add(new CanadianProvince("NF", "NEWFOUNDLAND"));
      }

      /// <summary>
      /// The input is uppercased but stored codes are compared exactly, so "qc" matches "QC". The
      /// first match wins, no match gives null and a debug log entry, and abbreviation must not be
      /// null.
      /// </summary>
      public CanadianProvince FindProvince(string abbreviation)
      {
          CanadianProvince found = null;

          foreach (CanadianProvince province in this)
          {
              if (province.Abbreviation == abbreviation.ToUpper())
              {
                  found = province;
                  break;
              }
          }

          if (found == null)
          {
              Log.Write(LogLevel.Debug, abbreviation + " is NOT found in Canadian province list.");
          }

          return found;
      }

      public bool IsCanadian(string abbreviation)
      {
          return FindProvince(abbreviation) != null;
      }

      /// <summary>
      /// Needs no list lookup and accepts either code in any letter case.
      /// </summary>
      public bool IsQuebec(string abbreviation)
      {
          return abbreviation.ToUpper() == "QC" ||
                 abbreviation.ToUpper() == "PQ";
      }
  }
}
