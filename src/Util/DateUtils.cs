/*
 * Formats times without seconds by removing ":ss" from the current culture's long time pattern,
 * for example turning "h:mm:ss tt" into "h:mm tt".
 */
using System;
using System.Globalization;

namespace Cytera.Mesa.Util {
  public class DateUtils {
    private static String __ShortTimeFormat;

    public static String GetShortTimeFormat() {
      // Computed once and cached for the process, so later culture changes are not picked up.
      if(__ShortTimeFormat == null) {
        DateTimeFormatInfo customDateTimeFormatInfo = (DateTimeFormatInfo)DateTimeFormatInfo.CurrentInfo.Clone();
        __ShortTimeFormat = customDateTimeFormatInfo.LongTimePattern.Replace(":ss", "");
      }
      return __ShortTimeFormat;
    }

    public static String FormatShortTime(DateTime dateTime) {
      return dateTime.ToString(GetShortTimeFormat());
    }

  }
} 
