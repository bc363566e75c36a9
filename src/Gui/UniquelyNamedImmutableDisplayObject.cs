/*
 * Abstract base for display objects whose name, texts, icons and ShowControlText are set once in
 * the constructor and only read afterwards. Identity rests on Name alone: Equals and GetHashCode
 * both use it, so two instances with the same Name act as the same key in dictionaries and sets
 * even if other fields differ.
 */
using System;

using System.Drawing;

namespace Cytera.Mesa.Gui {
  public abstract class UniquelyNamedImmutableDisplayObject : IDisplayObject {
    //--=== FIELDS ===--
    private string _Name;
    private string _DisplayName;
    private string _DisplayNameWithAccessKey;
    private string _ShortDescription;
    private string _LongDescription;
    private Image _SmallIcon;
    private Image _LargeIcon;
    private bool _ShowControlText;

    //--=== CONSTRUCTORS ===--
    public UniquelyNamedImmutableDisplayObject(string name, string displayName, string displayNameWithAccessKey,
      string shortDescription, string longDescription,
      Image smallIcon, Image largeIcon, bool showControlText) {
      _Name = name;
      _DisplayName = displayName;
      _DisplayNameWithAccessKey = displayNameWithAccessKey;
      _ShortDescription = shortDescription;
      _LongDescription = longDescription;
      _SmallIcon = smallIcon;
      _LargeIcon = largeIcon;
      _ShowControlText = showControlText;
    }

    //--=== PROPERTIES ===--
    public string Name {
      get {
        return _Name;
      }
    }

    public string DisplayName {
      get {
        return _DisplayName;
      }
    }

    public string DisplayNameWithAccessKey {
      get {
        return _DisplayNameWithAccessKey;
      }
    }

    public string ShortDescription {
      get {
        // Falls back to DisplayName when the stored text is null or empty.
        if (!string.IsNullOrEmpty(_ShortDescription)) {
          return _ShortDescription;
        }
        return DisplayName;
      }
    }

    public string LongDescription {
      get {
        // Falls back along a chain: an empty long description yields ShortDescription, and if that
        // is empty too, DisplayName. With only DisplayName "Save" set, both descriptions read
        // "Save".
        if (!string.IsNullOrEmpty(_LongDescription)) {
          return _LongDescription;
        }
        return ShortDescription;
      }
    }

    public Image SmallIcon {
      get {
        return _SmallIcon;
      }
    }

    public Image LargeIcon {
      get {
        return _LargeIcon;
      }
    }

    public bool ShowControlText {
      get {
        return _ShowControlText;
      }
    }

    //--=== OVERRIDDEN METHODS FROM Object ===--
    public override int GetHashCode() {
      return Name.GetHashCode();
    }

    public override bool Equals(object obj) {
      // Object's reference equality, a quick answer when both are the same instance.
      if (base.Equals(obj)) {
        return true;
      }

      // Any subclass qualifies, so objects of two different subclasses with the same Name compare
      // equal.
      if (!(obj is UniquelyNamedImmutableDisplayObject)) {
        return false;
      }

      UniquelyNamedImmutableDisplayObject uniquelyNamedImmutableDisplayObject = obj as UniquelyNamedImmutableDisplayObject;
      return this.Name.Equals(uniquelyNamedImmutableDisplayObject.Name);
    }

  }
}
