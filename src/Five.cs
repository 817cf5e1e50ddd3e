/*
 * Thin C# handles for Five ad formats whose work is done by Java calls. Each constructor registers
 * its ad with a "put" call, and later calls pass the same objId so the Java side can find it;
 * objId and java come from FiveAdBase. FiveAdConfig only holds settings: the app id, the requested
 * formats and a test flag that starts as true.
 */
using System.Collections.Generic;
using UnityEngine;
public class FiveAdConfig
{
  public readonly string appId;
  public HashSet<FiveAdFormat> formats = new HashSet<FiveAdFormat>();
  public bool isTest = true;

  public FiveAdConfig(string appId)
  {
    this.appId = appId;
  }
}
public class FiveAdInterstitial : FiveAdBase
{
  public FiveAdInterstitial(string slotId) : base(slotId)
  {
    java.CallStatic("putInterstitial", objId, slotId);
  }

  public bool Show()
  {
    return java.CallStatic<bool>("showInterstitial", objId);
  }
}

public class FiveAdInFeed : FiveAdBase
{
  public FiveAdInFeed(string slotId, int width) : base(slotId)
  {
    java.CallStatic("putInFeed", objId, slotId, width);
  }

  /// <summary>
  /// Call after construction; x and y go to Java unchanged, and Remove undoes the add through its
  /// own Java method.
  /// </summary>
  public void Add(int x, int y)
  {
    java.CallStatic("addInFeed", objId, x, y);
  }

  /// <summary>
  /// Forwards to the getWidth Java method that the other sized formats also call, told apart only
  /// by objId.
  /// </summary>
  public int GetWidth()
  {
    return java.CallStatic<int>("getWidth", objId);
  }

  public int GetHeight()
  {
    return java.CallStatic<int>("getHeight", objId);
  }

  public void Remove()
  {
    java.CallStatic("removeInFeed", objId);
  }
}

public class FiveAdW320H180 : FiveAdBase
{
  public FiveAdW320H180(string slotId, int width) : base(slotId)
  {
    java.CallStatic("putW320H180", objId, slotId, width);
  }

  public void Add(int x, int y)
  {
    java.CallStatic("addW320H180", objId, x, y);
  }

  public int GetWidth()
  {
    return java.CallStatic<int>("getWidth", objId);
  }

  public int GetHeight()
  {
    return java.CallStatic<int>("getHeight", objId);
  }

  public void Remove()
  {
    java.CallStatic("removeW320H180", objId);
  }
}

public class FiveAdCustomLayout : FiveAdBase
{
  public FiveAdCustomLayout(string slotId, int width) : base(slotId)
  {
    java.CallStatic("putCustomLayout", objId, slotId, width);
  }

  public void Add(int x, int y)
  {
    java.CallStatic("addCustomLayout", objId, x, y);
  }

  public int GetWidth()
  {
    return java.CallStatic<int>("getWidth", objId);
  }

  public int GetHeight()
  {
    return java.CallStatic<int>("getHeight", objId);
  }

  public void Remove()
  {
    java.CallStatic("removeCustomLayout", objId);
  }
}
