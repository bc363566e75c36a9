/*
 * Extends the shared immutable display object with a small and a large overlay icon, both fixed at
 * construction and exposed read-only. Name, texts, icons and the Name-based equality all come from
 * the base class, so the overlay icons play no part in equality.
 */
using System;

using System.Drawing;

namespace Cytera.Mesa.Gui.Action {
  public class Command : UniquelyNamedImmutableDisplayObject {
    //--=== Fields ===--
    private Image _SmallOverlayIcon;
    private Image _LargeOverlayIcon;

    //--=== CONSTRUCTORS ===--
    public Command(string name, string displayName,
      string displayNameWithAccessKey, string shortDescription, string longDescription,
      Image smallIcon, Image largeIcon, bool showControlText,
      Image smallOverlayIcon, Image largeOverlayIcon)
      : base(name, displayName, displayNameWithAccessKey, shortDescription, longDescription,
      smallIcon, largeIcon, showControlText) {
      _SmallOverlayIcon = smallOverlayIcon;
      _LargeOverlayIcon = largeOverlayIcon;
    }

    //--=== PROPERTIES ===--

    public Image SmallOverlayIcon {
      get {
        return _SmallOverlayIcon;
      }
    }

    public Image LargeOverlayIcon {
      get {
        return _LargeOverlayIcon;
      }
    }
  }
}
