/*
 * Reads and writes user right values packed into a BitArray, finding each value's bits through the
 * OffsetAttribute on the matching UserRights field, and turns those values into display text, a
 * control type with its value, or ControlPermissions for enabling and showing UI controls.
 * Attributes are found by reflection on the enum field named by the value. A right with a
 * SecondaryAttribute is read as two bit ranges whose pair gives a three-state level. The security
 * methods first swap some rights for a High, Medium or Low variant, chosen from a data context or
 * an explicit level, and then merge permissions across many rights.
 */
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using Flex.Privileges.Attributes;
using Flex.Privileges.Enumerators;

namespace Flex.Privileges.Extensions
{
 public static class UserRightsExtension
 {
  #region UserRights Extension
  /// <summary>
  /// Fields without an OffsetAttribute read as 0; GetOffsetAttribute throws if a field carries more
  /// than one.
  /// </summary>
  public static int Value(this UserRights self, BitArray rawRights)
  {
   var offset = GetOffsetAttribute(self);
   if (offset != null)
   {
    return rawRights.GetBits<int>(offset.Offset, offset.BitCount);
   }
   return 0;
  }
  /// <summary>
  /// Does nothing for fields without an OffsetAttribute, so writing to such a right leaves the
  /// array unchanged.
  /// </summary>
  public static void SetValue(this UserRights self, int value, BitArray rawRights)
  {
   var offset = GetOffsetAttribute(self);
   if (offset != null)
   {
    rawRights.SetBits(offset.Offset, offset.BitCount, value);
   }
  }
  /// <summary>
  /// Reflects over the field once so the overload below can pick out the Tree and Secondary
  /// attributes from a single array.
  /// </summary>
  public static string ValueToString(this UserRights self, BitArray rawRights)
  {
   var attributes = GetAttributes<System.Attribute>(self);
   return ValueToString(self, rawRights, attributes);
  }
  /// <summary>
  /// Callers that already hold the field's attributes can pass them here to skip reflection; only
  /// the first Tree and first Secondary attribute are used.
  /// </summary>
  public static string ValueToString(this UserRights self, BitArray rawRights, System.Attribute[] attributes)
  {
   var secondary = attributes.FirstOrDefault(p => p is SecondaryAttribute) as SecondaryAttribute;
   var tree = attributes.FirstOrDefault(p => p is TreeAttribute) as TreeAttribute;
   return ValueToString(self, rawRights, tree, secondary);
  }
  public static (ControlType, bool?, int) ValueToInt(this UserRights self, BitArray rawRights)
  {
   var attributes = GetAttributes<System.Attribute>(self);
   return ValueToInt(self, rawRights, attributes);
  }
  /// <summary>
  /// With a SecondaryAttribute the primary value and the secondary bits map to a combo index: 0 and
  /// 0 give 1, 0 and 1 give 2, 1 and 1 give 3; the pair 1 and 0 matches none and falls to the
  /// default below.
  /// </summary>
  public static (ControlType, bool?, int) ValueToInt(this UserRights self, BitArray rawRights, System.Attribute[] attributes)
  {
   var secondary = attributes.FirstOrDefault(p => p is SecondaryAttribute) as SecondaryAttribute;
   var tree = attributes.FirstOrDefault(p => p is TreeAttribute) as TreeAttribute;
   if (tree != null)
   {
    var value = self.Value(rawRights);
    if (secondary == null)
    {
     if (tree.ControlType == ControlType.CheckBox)
     {
      // Only a value of exactly 1 counts as checked, so a wider field holding 3 reads as false.
      return (ControlType.CheckBox, value == 1, 0);
     }
     else if (tree.ControlType == ControlType.ComboBox)
     {
      // Without a secondary range the raw stored value is the index, unlike the secondary case
      // above, where the indexes start at 1.
      return (ControlType.ComboBox, (bool?)null, value);
     }
    }
    else
    {
     var bValue = rawRights.GetBits<int>(secondary.Offset, secondary.BitCount);
     if (value == 0 && bValue == 0)
     {
      return (ControlType.ComboBox, (bool?)null, 1);
     }
     else if (value == 0 && bValue == 1)
     {
      return (ControlType.ComboBox, (bool?)null, 2);
     }
     else if (value == 1 && bValue == 1)
     {
      return (ControlType.ComboBox, (bool?)null, 3);
     }
    }
   }
   // Reached when there is no TreeAttribute, when the control type is neither check box nor combo
   // box, or when a secondary pair is 1 and 0.
   return (ControlType.CheckBox, false, 0);
  }
  /// <summary>
  /// Follows the same cases as ValueToInt but yields text; anything unmatched returns an empty
  /// string.
  /// </summary>
  public static string ValueToString(this UserRights self, BitArray rawRights, TreeAttribute tree, SecondaryAttribute secondary)
  {
   if (tree != null)
   {
    var value = self.Value(rawRights);
    if (secondary == null)
    {
     if (tree.ControlType == ControlType.CheckBox)
     {
      return value == 1 ? "Granted" : "Denied";
     }
     else if (tree.ControlType == ControlType.ComboBox)
     {
      // Values other than the three listed OperatorPermission members leave the switch and return
      // the empty string.
      switch (value)
      {
       case (int)OperatorPermission.None: return "*None*";
       case (int)OperatorPermission.Readonly: return "Read Only";
       case (int)OperatorPermission.ReadWrite: return "Read-Write";
      }
     }
    }
    else
    {
     // Pairs read as primary then secondary: 0 and 0 is None, 0 and 1 is Read Only, 1 and 1 is
     // Read-Write, and 1 and 0 gives empty text.
     var bValue = rawRights.GetBits<int>(secondary.Offset, secondary.BitCount);
     if (value == 0 && bValue == 0)
     {
      return "*None*";
     }
     else if (value == 0 && bValue == 1)
     {
      return "Read Only";
     }
     else if (value == 1 && bValue == 1)
     {
      return "Read-Write";
     }
    }
   }
   return string.Empty;
  }
  public static ControlPermissions ValueToControlPermissions(this UserRights self, BitArray rawRights)
  {
   var attributes = GetAttributes<System.Attribute>(self);
   return ValueToControlPermissions(self, rawRights, attributes);
  }

  public static ControlPermissions ValueToControlPermissions(this UserRights self, BitArray rawRights, System.Attribute[] attributes)
  {
   var secondary = attributes.FirstOrDefault(p => p is SecondaryAttribute) as SecondaryAttribute;
   var tree = attributes.FirstOrDefault(p => p is TreeAttribute) as TreeAttribute;
   return ValueToControlPermissions(self, rawRights, tree, secondary);
  }
  public static ControlPermissions ValueToControlPermissions(this UserRights self, BitArray rawRights, TreeAttribute tree, SecondaryAttribute secondary)
  {
   // Starts fully enabled and visible and only ever removes permissions, so a field without a
   // TreeAttribute, or with an unmatched value, leaves the control usable.
   var ret = new ControlPermissions { IsEnabled = true, IsVisible = true };
   if (tree != null)
   {
    var value = self.Value(rawRights);
    if (secondary == null)
    {
     if (tree.ControlType == ControlType.CheckBox)
     {
      // A check box right both enables and shows the control only when its value is exactly 1.
      ret.IsEnabled = value == 1;
      ret.IsVisible = value == 1;
     }
     else if (tree.ControlType == ControlType.ComboBox)
     {
      // None hides and disables, Readonly only disables, and ReadWrite or any unlisted value keeps
      // the defaults.
      switch (value)
      {
       case (int)OperatorPermission.None:
        ret.IsEnabled = false;
        ret.IsVisible = false;
        break;
       case (int)OperatorPermission.Readonly:
        ret.IsEnabled = false;
        break;
      }
     }
    }
    else
    {
     // Pairs 0 and 0 hide and disable, 0 and 1 disable only, and both 1 and 1 and 1 and 0 leave
     // the control enabled and visible.
     var bValue = rawRights.GetBits<int>(secondary.Offset, secondary.BitCount);
     if (value == 0 && bValue == 0)
     {
      ret.IsEnabled = false;
      ret.IsVisible = false;
     }
     else if (value == 0 && bValue == 1)
     {
      ret.IsEnabled = false;
     }
    }
   }
   return ret;
  }

  /// <summary>
  /// Gets the description from the field attribute DescriptionAttribute
  /// </summary>
  public static string Description(this UserRights self)
  {
   // DescriptionLookup derives from DescriptionAttribute, so it is found here too; an empty or
   // missing description falls back to the enum member's name.
   var descriptionAttribute = self.GetAttributes<DescriptionAttribute>()?.FirstOrDefault();
   var ret = descriptionAttribute?.Description;
   return (string.IsNullOrEmpty(ret)) ? self.ToString() : ret;
  }

  /// <summary>
  /// Returns false for fields without a DescriptionLookup. With no text given it compares the
  /// field's current description to the lookup's Default; otherwise it compares the given text to
  /// the attribute's Description.
  /// </summary>
  public static bool IsDefaultDescription(this UserRights self, string description)
  {
   var descriptionAttribute = self.GetAttributes<DescriptionLookup>()?.FirstOrDefault();
   if (descriptionAttribute == null)
   {
    return false;
   }
   return (string.IsNullOrEmpty(description)) ? self.Description() == descriptionAttribute.Default : description == descriptionAttribute.Description;
  }

  public static string Group(this UserRights self)
  {
   var treeAttribute = self.GetAttributes<TreeAttribute>()?.FirstOrDefault();
   // Empty when the field has no TreeAttribute.
   return (treeAttribute == null) ? string.Empty : treeAttribute.FullPath;
  }

  /// <summary>
  /// Looks up the enum field whose name equals the value's ToString; a value with no named member,
  /// such as an undefined number, yields null rather than an empty array, and inherited attributes
  /// are not searched.
  /// </summary>
  public static T[] GetAttributes<T>(this UserRights self)
  {
   var type = self.GetType();
   var memInfo = type.GetField(self.ToString());
   if (memInfo != null)
   {
    return memInfo.GetCustomAttributes(typeof(T), false) as T[];
   }
   return null;
  }

  public static OffsetAttribute GetOffsetAttribute(this UserRights self)
  {
   // Null when the field has none, an exception when it has several, so every read and write uses
   // one bit range.
   var attributes = self.GetAttributes<OffsetAttribute>();
   if (attributes == null || attributes.Length == 0)
   {
    return null;
   }
   else if (attributes.Length > 1)
   {
    throw new Exception("Field must only have one offset attribute");
   }
   return attributes[0];
  }
  #endregion
  #region Security Extensions
  public static UserRights ToSecurityLevel(this UserRights userRight, object dataContext = null, SecurityLevel securityLevel = SecurityLevel.Normal)
  {
   // A non-null data context overrides the securityLevel argument with the level from a
   // SecurityLevelElement built on it. For example, ALLOWEDITRDR with a context at Medium becomes
   // ALLOWEDITRDR_M.
   var sLevel = securityLevel;
   if (dataContext != null)
   {
    var context = new SecurityLevelElement(dataContext);
    sLevel = context.SecurityLevel;
   }
   switch (userRight)
   {
    // Rights without level variants, and any level other than High, Medium or Low, come back
    // unchanged.
    default: return userRight;
    case UserRights.ALLOWEDITRDR:
     if (sLevel == SecurityLevel.High) return UserRights.ALLOWEDITRDR_H;
     if (sLevel == SecurityLevel.Medium) return UserRights.ALLOWEDITRDR_M;
     if (sLevel == SecurityLevel.Low) return UserRights.ALLOWEDITRDR_L;
     return UserRights.ALLOWEDITRDR;
    case UserRights.AllowCtrlAcmForce:
     if (sLevel == SecurityLevel.High) return UserRights.AllowCtrlAcmForce_H;
     if (sLevel == SecurityLevel.Medium) return UserRights.AllowCtrlAcmForce_M;
     if (sLevel == SecurityLevel.Low) return UserRights.AllowCtrlAcmForce_L;
     return UserRights.AllowCtrlAcmForce;
    case UserRights.AllowCtrlAcmHeld:
     if (sLevel == SecurityLevel.High) return UserRights.AllowCtrlAcmHeld_H;
     if (sLevel == SecurityLevel.Medium) return UserRights.AllowCtrlAcmHeld_M;
     if (sLevel == SecurityLevel.Low) return UserRights.AllowCtrlAcmHeld_L;
     return UserRights.AllowCtrlAcmHeld;
    case UserRights.RqrCtrlTextACM:
     if (sLevel == SecurityLevel.High) return UserRights.RqrCtrlTextACMH;
     if (sLevel == SecurityLevel.Medium) return UserRights.RqrCtrlTextACMM;
     if (sLevel == SecurityLevel.Low) return UserRights.RqrCtrlTextACML;
     return UserRights.RqrCtrlTextACM;
    case UserRights.AllowCtrlAcmUnlock:
     if (sLevel == SecurityLevel.High) return UserRights.AllowCtrlAcmUnlock_H;
     if (sLevel == SecurityLevel.Medium) return UserRights.AllowCtrlAcmUnlock_M;
     if (sLevel == SecurityLevel.Low) return UserRights.AllowCtrlAcmUnlock_L;
     return UserRights.AllowCtrlAcmUnlock;
    case UserRights.AllowCtrlAcmMode:
     if (sLevel == SecurityLevel.High) return UserRights.AllowCtrlAcmMode_H;
     if (sLevel == SecurityLevel.Medium) return UserRights.AllowCtrlAcmMode_M;
     if (sLevel == SecurityLevel.Low) return UserRights.AllowCtrlAcmMode_L;
     return UserRights.AllowCtrlAcmMode;
    case UserRights.TraceACM:
     if (sLevel == SecurityLevel.High) return UserRights.TraceACM_H;
     if (sLevel == SecurityLevel.Medium) return UserRights.TraceACM_M;
     if (sLevel == SecurityLevel.Low) return UserRights.TraceACM_L;
     return UserRights.TraceACM;
    case UserRights.ALLOWASSIGNRDR:
     if (sLevel == SecurityLevel.High) return UserRights.ALLOWASSIGNRDR_H;
     if (sLevel == SecurityLevel.Medium) return UserRights.ALLOWASSIGNRDR_M;
     if (sLevel == SecurityLevel.Low) return UserRights.ALLOWASSIGNRDR_L;
     return UserRights.ALLOWASSIGNRDR;
    case UserRights.AssignAxsLvl:
     if (sLevel == SecurityLevel.High) return UserRights.AssignAxsLvl_High;
     if (sLevel == SecurityLevel.Medium) return UserRights.AssignAxsLvl_Medium;
     if (sLevel == SecurityLevel.Low) return UserRights.AssignAxsLvl_Low;
     return UserRights.AssignAxsLvl;
    case UserRights.ViewHdwACM:
     if (sLevel == SecurityLevel.High) return UserRights.ViewHdwACM_H;
     if (sLevel == SecurityLevel.Medium) return UserRights.ViewHdwACM_M;
     if (sLevel == SecurityLevel.Low) return UserRights.ViewHdwACM_L;
     return UserRights.ViewHdwACM;
   }
  }
  /// <summary>
  /// The result merges every right checked: the control stays enabled or visible only if each right
  /// allows it, and the loop stops early once the control is both hidden and disabled.
  /// </summary>
  public static ControlPermissions ToControlPermissions(this IEnumerable<UserRights> userRights, object dataContext, BitArray rawRights)
  {
   var ret = new ControlPermissions { IsEnabled = true, IsVisible = true };
   foreach (var userRight in userRights)
   {
    var current = userRight.ToControlPermissions(dataContext, rawRights);
    ret.IsEnabled &= current.IsEnabled;
    ret.IsVisible &= current.IsVisible;
    if (ret.IsEnabled == false && ret.IsVisible == false)
    {
     break;
    }
   }
   return ret;
  }

  /// <summary>
  /// Same merge as the overload above, but resolves each right with an explicit level, which a
  /// non-null data context still overrides.
  /// </summary>
  public static ControlPermissions ToControlPermissions(this IEnumerable<UserRights> userRights, object dataContext, SecurityLevel securityLevel, BitArray rawRights)
  {
   var ret = new ControlPermissions { IsEnabled = true, IsVisible = true };
   foreach (var userRight in userRights)
   {
    var current = userRight.ToControlPermissions(dataContext, securityLevel, rawRights);
    ret.IsEnabled &= current.IsEnabled;
    ret.IsVisible &= current.IsVisible;
    if (ret.IsEnabled == false && ret.IsVisible == false)
    {
     break;
    }
   }
   return ret;
  }
  /// <summary>
  /// The int is cast straight to SecurityLevel, so a number matching none of High, Medium or Low
  /// leaves each right in its base form.
  /// </summary>
  public static ControlPermissions ToControlPermissions(this IEnumerable<UserRights> userRights, object dataContext, int securityLevel, byte[] rawRights)
  {
   // new BitArray(bytes) numbers bits from the lowest bit of the first byte, so offset 0 is bit 0
   // of byte 0 and offset 9 is bit 1 of byte 1.
   return userRights.ToControlPermissions(dataContext, (SecurityLevel)securityLevel, new BitArray(rawRights));
  }
  public static ControlPermissions ToControlPermissions(this IEnumerable<UserRights> userRights, object dataContext, byte[] rawRights)
  {
   return userRights.ToControlPermissions(dataContext, new BitArray(rawRights));
  }

  /// <summary>
  /// With a null data context each right is resolved at SecurityLevel.Normal through the
  /// single-right overload.
  /// </summary>
  public static ControlPermissions ToControlPermissions(this IEnumerable<UserRights> userRights, BitArray rawRights)
  {
   return userRights.ToControlPermissions(null, rawRights);
  }
  public static ControlPermissions ToControlPermissions(this IEnumerable<UserRights> userRights, byte[] rawRights)
  {
   return userRights.ToControlPermissions(null, new BitArray(rawRights));
  }
  /// <summary>
  /// The right is swapped for its level variant before reading, so the variant's own
  /// OffsetAttribute and TreeAttribute decide the result, not the base right's.
  /// </summary>
  public static ControlPermissions ToControlPermissions(this UserRights userRight, object dataContext, SecurityLevel securityLevel, BitArray rawRights)
  {
   var userRights = userRight.ToSecurityLevel(dataContext, securityLevel);
   return userRights.ValueToControlPermissions(rawRights);
  }
  public static ControlPermissions ToControlPermissions(this UserRights userRight, object dataContext, BitArray rawRights)
  {
   // Passing Normal means only a non-null data context can pick a High, Medium or Low variant
   // here.
   var userRights = userRight.ToSecurityLevel(dataContext, SecurityLevel.Normal);
   return userRights.ValueToControlPermissions(rawRights);
  }
  public static ControlPermissions ToControlPermissions(this UserRights userRight, object dataContext, byte[] rawRights)
  {
   return userRight.ToControlPermissions(dataContext, new BitArray(rawRights));
  }
  public static ControlPermissions ToControlPermissions(this UserRights userRight, byte[] rawRights)
  {
   // A null data context keeps the right at SecurityLevel.Normal, so its base bits are read.
   return userRight.ToControlPermissions(null, rawRights);
  }
  public static ControlPermissions ToControlPermissions(this UserRights userRight, BitArray rawRights)
  {
   return userRight.ToControlPermissions(null, rawRights);
  }
  #endregion
 }
}
