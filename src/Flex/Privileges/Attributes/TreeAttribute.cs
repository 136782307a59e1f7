using Flex.Privileges.Enumerators;

namespace Flex.Privileges.Attributes
{
 /// <summary>
 /// This is a required attribute for UserRights
 /// </summary>
 [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
 public class TreeAttribute : System.Attribute
 {
  /// <summary>
  /// Empty prefix, so Image and RootImage hold exactly the names given.
  /// </summary>
  private static readonly string ImagePath = string.Empty;

  /// <summary>
  /// Constructor 1
  /// </summary>
  /// <param name="fullPath">The path of the UserRight. For sub nodes use the '|' (\) seperator.</param>
  public TreeAttribute(string fullPath)
  {
   FullPath = fullPath;
  }
  /// <summary>
  /// Constructor 2
  /// </summary>
  /// <param name="fullPath">The path of the UserRight. For sub nodes use the '|' (\) seperator.</param>
  /// <param name="controlType">The type of Control that should be used for this UserRight. This is passed to the view so we can render the expected data correctly.</param>
  public TreeAttribute(string fullPath, ControlType controlType) : this(fullPath)
  {
   ControlType = controlType;
  }
  /// <summary>
  /// Constructor 3
  /// </summary>
  /// <param name="fullPath">The path of the UserRight. For sub nodes use the '|' (\) seperator.</param>
  /// <param name="controlType">The type of Control that should be used for this UserRight. This is passed to the view so we can render the expected data correctly.</param>
  /// <param name="image">The image (16x16) to display when this UserRight is viewed in the tree.</param>
  /// <param name="rootImage">The image (12x12) to display when the sub nodes of this UserRight are viewed in the tree.</param>
  /// <param name="index">This defines the order of the UserRight as viewed in the tree. This will be ignored if more than 1 controls have the same index value.</param>
  public TreeAttribute(string fullPath, ControlType controlType, string image, string rootImage, params int[] index) : this(fullPath, controlType, image, index)
  {
   RootImage = ImagePath + rootImage;
  }
  /// <summary>
  /// Constructor 4
  /// </summary>
  /// <param name="fullPath">The path of the UserRight. For sub nodes use the '|' (\) seperator.</param>
  /// <param name="controlType">The type of Control that should be used for this UserRight. This is passed to the view so we can render the expected data correctly.</param>
  /// <param name="image">The image (16x16) to display when this UserRight is viewed in the tree.</param>
  /// <param name="index">This defines the order of the UserRight as viewed in the tree. This will be ignored if more than 1 controls have the same index value.</param>
  public TreeAttribute(string fullPath, ControlType controlType, string image, params int[] index) : this(fullPath, controlType)
  {
   Image = ImagePath + image;
   Index = index;
  }
  /// <summary>
  /// Constructor 5
  /// </summary>
  /// <param name="fullPath">The path of the UserRight. For sub nodes use the '|' (\) seperator.</param>
  /// <param name="image">The image (16x16) to display when this UserRight is viewed in the tree.</param>
  public TreeAttribute(string fullPath, string image) : this(fullPath)
  {
   Image = ImagePath + image;
  }
  /// <summary>
  /// Constructor 6
  /// </summary>
  /// <param name="controlType">The type of Control that should be used for this UserRight. This is passed to the view so we can render the expected data correctly.</param>
  /// <param name="image">The image (16x16) to display when this UserRight is viewed in the tree.</param>
  public TreeAttribute(ControlType controlType, string image) : this(string.Empty, controlType)
  {
   Image = ImagePath + image;
  }
  /// <summary>
  /// Constructor 7
  /// </summary>
  /// <param name="controlType">The type of Control that should be used for this UserRight. This is passed to the view so we can render the expected data correctly.</param>
  public TreeAttribute(ControlType controlType) : this(string.Empty, controlType)
  { }

  /// <summary>
  /// The path of the UserRight. For sub nodes use the '|' (\) seperator.
  /// </summary>
  public string FullPath { get; set; }

  /// <summary>
  /// The type of Control that should be used for this UserRight. This is passed to the view so we can render the expected data correctly.
  /// </summary>
  public ControlType ControlType { get; set; }

  /// <summary>
  /// The image (16x16) to display when this UserRight is viewed in the tree.
  /// </summary>
  public string Image { get; set; }

  /// <summary>
  /// The image (12x12) to display when the sub nodes of this UserRight are viewed in the tree.
  /// </summary>
  public string RootImage { get; set; }

  /// <summary>
  /// This defines the order of the UserRight as viewed in the tree. This will be ignored if more than 1 controls have the same index value.
  /// </summary>
  public int[] Index { get; set; }
 }
}
