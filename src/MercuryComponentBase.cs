/*
 * Base for components that need logging and localized strings. The constructor sets up a Log for
 * the runtime type and tries to open a resource table. Resources hands out that table only if
 * setup succeeded, and throws MercuryException otherwise.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Resources;
using System.Security.Cryptography;

namespace CALBETEC.Mercury.Common
{
  public abstract class MercuryComponentBase 
  {
    private Log _log;
    private ResourceManager _resourceMgr = null;
    private bool _isResourcesAvailable = false;
    
    protected ResourceManager Resources
    {
      get
      {
        if (_isResourcesAvailable == true)
        {
          return _resourceMgr;
        }
        
        throw new MercuryException("Resources are not available for this assembly.");        
      }
    }

    protected Log Log
    {
      get
      {
        return _log;
      }
    }

    public MercuryComponentBase()
    {
      _log = new Log(this.GetType());

      try
      {
        // The base name uses the derived type's namespace and assembly, so CanadianProvince looks
        // for "CALBETEC.Mercury.Common.CommonStrings"; the flag is set only if this line does not
        // throw.
        _resourceMgr = new ResourceManager(this.GetType().Namespace + ".CommonStrings", this.GetType().Assembly); 
        _isResourcesAvailable = true; 
      }
      catch (Exception e)
      {
        _log.Write(LogLevel.Debug, "Unable to load resources into resource manager for {0}.", e, this.GetType().ToString());
      }
    }

    Hashtable _timings = new Hashtable();

    protected int TimingStart()
    {
      return int.MinValue;
    }

    protected void TimingStop(int id, string label)
    {

    }

    protected void TimingStop(string label)
    {

    }
  }
}
