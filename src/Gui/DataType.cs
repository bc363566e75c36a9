/*
 * Describes a kind of data shown in the GUI: its CLR type, singular and plural names, display
 * strategy and numeric id, on top of the inherited names, descriptions and icons. Each constructed
 * instance registers itself in two static maps, by type and by display name, which ForType and
 * ForDisplayName read. A later instance with the same type or display name replaces the earlier
 * entry.
 */
using System;
using System.Collections.Generic;
using Cytera.Mesa.Util;
using Cytera.Mesa.Gui.DataReference;
using System.Drawing;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui {
  public class DataType : UniquelyNamedImmutableDisplayObject {

    /// <summary>
    /// A value type whose three integers are set only by its constructor;
    /// default(DataTypeStateFacts) has all three at zero.
    /// </summary>
    public struct DataTypeStateFacts {
      private int _ControlDataType;
      private int _ClipboardDataType;
      private int _ClipboardDataTypeArray;

      public DataTypeStateFacts(int controlDataType, int clipboardDataType, int clipboardDataTypeArray) {
        _ControlDataType = controlDataType;
        _ClipboardDataType = clipboardDataType;
        _ClipboardDataTypeArray = clipboardDataTypeArray;
      }

      public int ControlDataType {
        get { return _ControlDataType; }
      }
      public int ClipboardDataType {
        get { return _ClipboardDataType; }
      }
      public int ClipboardDataTypeArray {
        get { return _ClipboardDataTypeArray; }
      }
    }

    /// <summary>
    /// Shared by all instances and filled only from the constructor; lookups return null for
    /// unknown keys instead of throwing.
    /// </summary>
    private static IDictionary<Type, DataType> _TypeMap = new Dictionary<Type, DataType>();
    private static IDictionary<string, DataType> _DisplayNameMap = new Dictionary<string, DataType>();

    public static DataType ForType(Type key) {
      // The null check comes first because Dictionary rejects null keys; a null key simply finds
      // nothing.
      if (key != null && _TypeMap.ContainsKey(key)) {
        return _TypeMap[key];
      }
      return null;
    }

    public static DataType ForDisplayName(String key) {
      if (key != null && _DisplayNameMap.ContainsKey(key)) {
        return _DisplayNameMap[key];
      }
      return null;
    }

    private Type _Type;
    private string _TypeNameSingular;
    private string _TypeNamePlural;
    private IDataDisplayStrategy _DataDisplayStrategy;
    
    private int _Id;

    public DataType(string name, string displayName, string displayNameWithAccessKey, string shortDescription, string longDescription, Image smallIcon, Image largeIcon, bool showControlText, Type type, string typeNameSingular, string typeNamePlural, IDataDisplayStrategy dataDisplayStrategy, int id) :
      base(name, displayName, displayNameWithAccessKey, shortDescription, longDescription, smallIcon, largeIcon, showControlText) {
      _Type = type;
      _TypeNameSingular = typeNameSingular;
      _TypeNamePlural = typeNamePlural;
      _DataDisplayStrategy = dataDisplayStrategy;
      _Id = id;

      // Registration happens after the base constructor has run; a null type or displayName throws
      // ArgumentNullException here, and an existing key is overwritten so the newest instance
      // wins.
      _TypeMap[type] = this;
      _DisplayNameMap[displayName] = this;
    }

    public Type Type {
      get { return _Type; }
    }

    public string TypeNameSingular {
      get { return _TypeNameSingular; }
    }

    public string TypeNamePlural {
      get { return _TypeNamePlural; }
    }

    public IDataDisplayStrategy DataDisplayStrategy {
      get { return _DataDisplayStrategy; }
    }

    public int Id {
      get { return _Id; }
    }
  }
} 
