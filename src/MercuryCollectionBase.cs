/*
 * Gives every derived collection a Log created for its runtime type, exposed read-only through
 * Log.
 */
using System.Collections;

namespace CALBETEC.Mercury.Common
{
  public class MercuryCollectionBase :  CollectionBase
  {
    private Log _log;

    public MercuryCollectionBase()
    {
        _log = new Log(this.GetType());
    }

    public Log Log
    {
        get
        {
            return _log;
        }
    }
  }
}
