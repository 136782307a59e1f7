/*
 * Defines the catalogue of operator rights, with layout and editor data held in attributes on each
 * member. Two numberings coexist: implicit enum values 0 to 239 by declaration order, and explicit
 * offsets 0 to 246 written by hand, each starting where the previous member's width ends. Two-wide
 * members are the read/write (ComboBox) rights and one-wide members are the yes/no (CheckBox)
 * rights. Each two-wide member pushes later offsets one further ahead of their values, so the gap
 * is 6 after the personnel fields and 7 after the system reports right. Runs of adjacent members
 * are reached by adding a security level, priority or command id to the run's first member.
 */
using System.ComponentModel;
using Flex.Privileges.Attributes;
using Flex.Privileges.Enumerators;

namespace Flex.Privileges
{
    /// <summary>
    /// The operator rights. Each member names its bits in the profile's rights blob (Offset), its
    /// place in the rights editor (Tree) and its text (Description). Members are numbered in
    /// declaration order: the rights kept per alarm priority follow each other, so the first of a
    /// run plus (priority - 1) is the right for that priority.
    /// </summary>
    public enum UserRights
    {
        #region Personnel / Fields
        /// <summary>
        /// Starts the six read/write personnel fields, each two wide at even offsets 0 to 10, so
        /// here the offset is twice the value (LastName: value 2, offset 4). A two-bit slot has
        /// room for the OperatorPermission values 1 to 3, while a one-bit slot could not hold
        /// Read-Write (3).
        /// </summary>
        [Offset(0, 2)]
        [Tree(@"Personnel\Fields", ControlType.ComboBox, "personnel.png")]
        [Description("First name")]
        FirstName,
        [Offset(2, 2)]
        [Tree(@"Personnel\Fields", ControlType.ComboBox, "personnel.png")]
        [Description("Middle name")]
        MiddleName,
        [Offset(4, 2)]
        [Tree(@"Personnel\Fields", ControlType.ComboBox, "personnel.png")]
        [Description("Last name")]
        LastName,
        /// <summary>
        /// Value 3, offset 6. Like every member under Personnel\Fields, this is a ComboBox, so it
        /// holds None, Read Only or Read-Write rather than a single granted/denied bit.
        /// </summary>
        [Offset(6, 2)]
        [Tree(@"Personnel\Fields", ControlType.ComboBox, "personnel.png")]
        [Description("Group members by first name")]
        AccessByFirstName,
        [Offset(8, 2)]
        [Tree(@"Personnel\Fields", ControlType.ComboBox, "personnel.png")]
        [Description("Group members by last name")]
        AccessByLastName,
        /// <summary>
        /// Value 5, offsets 10 and 11. This is the last two-wide member before
        /// ReportsViewEditSystem, so from the next member on each offset is its value plus 6.
        /// </summary>
        [Offset(10, 2)]
        [Tree(@"Personnel\Fields", ControlType.ComboBox, "personnel.png")]
        [Description("Company members")]
        PersonnelView,
        #endregion

        #region Personnel / Search
        /// <summary>
        /// First one-wide right: value 6, offset 12. Offsets are written out rather than taken from
        /// position. Inserting a member anywhere before the end therefore shifts the enum values of
        /// every later member but leaves their offsets as they are, and the new member needs an
        /// offset no other member uses.
        /// </summary>
        [Offset(12, 1)]
        [Tree(@"Personnel\Search", ControlType.CheckBox, "search.png")]
        [Description("Search by first name")]
        CardholderFirstName,
        [Offset(13, 1)]
        [Tree(@"Personnel\Search", ControlType.CheckBox, "search.png")]
        [Description("Search by last name")]
        CardholderLastName,
        [Offset(14, 1)]
        [Tree(@"Personnel\Search", ControlType.CheckBox, "search.png")]
        [Description("Search by location")]
        CardholderLocation,
        [Offset(15, 1)]
        [Tree(@"Personnel\Search", ControlType.CheckBox, "search.png")]
        [Description("Search by department")]
        CardholderDepartment,
        /// <summary>
        /// Value 10, offset 16. The six search bits occupy offsets 12 to 17 in the same order as
        /// their texts, from first name to expiration.
        /// </summary>
        [Offset(16, 1)]
        [Tree(@"Personnel\Search", ControlType.CheckBox, "search.png")]
        [Description("Search by card number")]
        CardholderCardNumber,
        [Offset(17, 1)]
        [Tree(@"Personnel\Search", ControlType.CheckBox, "search.png")]
        [Description("Search by expiration")]
        CardholderCardExpiration,
        #endregion

        #region Personnel / Cardholder Types
        /// <summary>
        /// Eleven cardholder-type bits, values 12 to 22 at offsets 18 to 28. They are separate
        /// rights from the eleven Privilege_CardholderType_ bits under Settings (values 36 to 46,
        /// offsets 42 to 52), even where the texts overlap, as Visitors here and Visitor there do.
        /// </summary>
        [Offset(18, 1)]
        [Tree(@"Personnel\Cardholder Types", ControlType.CheckBox, "personnel.png")]
        [Description("Employees")]
        CardholdersEmployees,
        [Offset(19, 1)]
        [Tree(@"Personnel\Cardholder Types", ControlType.CheckBox, "personnel.png")]
        [Description("Contractors")]
        CardholdersContractors,
        [Offset(20, 1)]
        [Tree(@"Personnel\Cardholder Types", ControlType.CheckBox, "personnel.png")]
        [Description("Vendors")]
        CardholdersVendors,
        [Offset(21, 1)]
        [Tree(@"Personnel\Cardholder Types", ControlType.CheckBox, "personnel.png")]
        [Description("Students")]
        CardholdersStudents,
        [Offset(22, 1)]
        [Tree(@"Personnel\Cardholder Types", ControlType.CheckBox, "personnel.png")]
        [Description("Government issue")]
        CardholdersGovernmentIssue,
        [Offset(23, 1)]
        [Tree(@"Personnel\Cardholder Types", ControlType.CheckBox, "personnel.png")]
        [Description("VIPs")]
        CardholdersVIPs,
        [Offset(24, 1)]
        [Tree(@"Personnel\Cardholder Types", ControlType.CheckBox, "personnel.png")]
        [Description("Residents")]
        CardholdersResidents,
        [Offset(25, 1)]
        [Tree(@"Personnel\Cardholder Types", ControlType.CheckBox, "personnel.png")]
        [Description("Prisoners")]
        CardholdersPrisoners,
        [Offset(26, 1)]
        [Tree(@"Personnel\Cardholder Types", ControlType.CheckBox, "personnel.png")]
        [Description("Guards")]
        CardholdersGuards,
        [Offset(27, 1)]
        [Tree(@"Personnel\Cardholder Types", ControlType.CheckBox, "personnel.png")]
        [Description("Visitors")]
        CardholdersVisitors,
        [Offset(28, 1)]
        [Tree(@"Personnel\Cardholder Types", ControlType.CheckBox, "personnel.png")]
        [Description("Security personnel")]
        CardholdersSecurityPersonnel,
        #endregion

        #region Personnel / Credentials
        /// <summary>
        /// Value 23, offset 29. This single bit sits ahead of the card-type run and is not part of
        /// it, so adding to CardType0 never reaches it.
        /// </summary>
        [Offset(29, 1)]
        [Tree(@"Personnel\Credentials", ControlType.CheckBox, "credential.png")]
        [Description("Change credential holder")]
        ChangeCardholder,
        /// <summary>
        /// Card-type run, values 24 to 35 at offsets 30 to 41. CardType0 plus n gives the member at
        /// position n. For example, n = 2 is CardType2 (value 26, offset 32), n = 10 is CardType10
        /// (34, 40) and n = 11 is CardTypeSpecial (35, 41).
        /// </summary>
        [Offset(30, 1)]
        [Tree(@"Personnel\Credentials", ControlType.CheckBox, "credential.png")]
        [Description("Card type 0")]
        CardType0,
        [Offset(31, 1)]
        [Tree(@"Personnel\Credentials", ControlType.CheckBox, "credential.png")]
        [Description("Card type 1")]
        CardType1,
        [Offset(32, 1)]
        [Tree(@"Personnel\Credentials", ControlType.CheckBox, "credential.png")]
        [Description("Card type 2")]
        CardType2,
        /// <summary>
        /// Sits between CardType2 and CardType4, where the numbered names skip 3, so CardType0 + 3
        /// reaches this member (value 27, offset 33).
        /// </summary>
        [Offset(33, 1)]
        [Tree(@"Personnel\Credentials", ControlType.CheckBox, "credential.png")]
        [Description("Disabled cards")]
        CardTypeDisabled,
        [Offset(34, 1)]
        [Tree(@"Personnel\Credentials", ControlType.CheckBox, "credential.png")]
        [Description("Card type 4")]
        CardType4,
        [Offset(35, 1)]
        [Tree(@"Personnel\Credentials", ControlType.CheckBox, "credential.png")]
        [Description("Card type 5")]
        CardType5,
        [Offset(36, 1)]
        [Tree(@"Personnel\Credentials", ControlType.CheckBox, "credential.png")]
        [Description("Card type 6")]
        CardType6,
        [Offset(37, 1)]
        [Tree(@"Personnel\Credentials", ControlType.CheckBox, "credential.png")]
        [Description("Card type 7")]
        CardType7,
        [Offset(38, 1)]
        [Tree(@"Personnel\Credentials", ControlType.CheckBox, "credential.png")]
        [Description("Card type 8")]
        CardType8,
        [Offset(39, 1)]
        [Tree(@"Personnel\Credentials", ControlType.CheckBox, "credential.png")]
        [Description("Card type 9")]
        CardType9,
        [Offset(40, 1)]
        [Tree(@"Personnel\Credentials", ControlType.CheckBox, "credential.png")]
        [Description("Card type 10")]
        CardType10,
        [Offset(41, 1)]
        [Tree(@"Personnel\Credentials", ControlType.CheckBox, "credential.png")]
        [Description("Special cards")]
        CardTypeSpecial,
        #endregion

        #region Settings / Cardholder Types
        /// <summary>
        /// Settings cardholder types, values 36 to 46 at offsets 42 to 52: six named types, then
        /// five numbered custom types. Privilege_CardholderType_CustomType0 (value 42, offset 48)
        /// plus n reaches custom type n for n from 0 to 4, ending at CustomType4 (46, 52).
        /// </summary>
        [Offset(42, 1)]
        [Tree(@"Settings\Cardholder Types", ControlType.CheckBox, "settings.png")]
        [Description("Normal")]
        Privilege_CardholderType_Normal,
        [Offset(43, 1)]
        [Tree(@"Settings\Cardholder Types", ControlType.CheckBox, "settings.png")]
        [Description("Visitor")]
        Privilege_CardholderType_Visitor,
        [Offset(44, 1)]
        [Tree(@"Settings\Cardholder Types", ControlType.CheckBox, "settings.png")]
        [Description("Temporary")]
        Privilege_CardholderType_Temporary,
        [Offset(45, 1)]
        [Tree(@"Settings\Cardholder Types", ControlType.CheckBox, "settings.png")]
        [Description("Disabled")]
        Privilege_CardholderType_Disabled,
        [Offset(46, 1)]
        [Tree(@"Settings\Cardholder Types", ControlType.CheckBox, "settings.png")]
        [Description("Contractor")]
        Privilege_CardholderType_Contractor,
        [Offset(47, 1)]
        [Tree(@"Settings\Cardholder Types", ControlType.CheckBox, "settings.png")]
        [Description("Vendor")]
        Privilege_CardholderType_Vendor,
        [Offset(48, 1)]
        [Tree(@"Settings\Cardholder Types", ControlType.CheckBox, "settings.png")]
        [Description("Custom type 0")]
        Privilege_CardholderType_CustomType0,
        [Offset(49, 1)]
        [Tree(@"Settings\Cardholder Types", ControlType.CheckBox, "settings.png")]
        [Description("Custom type 1")]
        Privilege_CardholderType_CustomType1,
        [Offset(50, 1)]
        [Tree(@"Settings\Cardholder Types", ControlType.CheckBox, "settings.png")]
        [Description("Custom type 2")]
        Privilege_CardholderType_CustomType2,
        [Offset(51, 1)]
        [Tree(@"Settings\Cardholder Types", ControlType.CheckBox, "settings.png")]
        [Description("Custom type 3")]
        Privilege_CardholderType_CustomType3,
        [Offset(52, 1)]
        [Tree(@"Settings\Cardholder Types", ControlType.CheckBox, "settings.png")]
        [Description("Custom type 4")]
        Privilege_CardholderType_CustomType4,
        #endregion

        #region Settings / Credential Types
        /// <summary>
        /// Twelve credential-type bits, values 47 to 58 at offsets 53 to 64. None of them has level
        /// or priority variants, so each is addressed only by its own member.
        /// </summary>
        [Offset(53, 1)]
        [Tree(@"Settings\Credential Types", ControlType.CheckBox, "settings.png")]
        [Description("Barcode")]
        Privilege_AccessCredential_Barcode,
        [Offset(54, 1)]
        [Tree(@"Settings\Credential Types", ControlType.CheckBox, "settings.png")]
        [Description("ISO 26 bit")]
        Privilege_AccessCredential_ISO26,
        [Offset(55, 1)]
        [Tree(@"Settings\Credential Types", ControlType.CheckBox, "settings.png")]
        [Description("PIN")]
        Privilege_AccessCredential_PIN,
        [Offset(56, 1)]
        [Tree(@"Settings\Credential Types", ControlType.CheckBox, "settings.png")]
        [Description("Smart card")]
        Privilege_AccessCredential_SmartCard,
        [Offset(57, 1)]
        [Tree(@"Settings\Credential Types", ControlType.CheckBox, "settings.png")]
        [Description("Vehicle LPN")]
        Privilege_AccessCredential_VehicleLPN,
        [Offset(58, 1)]
        [Tree(@"Settings\Credential Types", ControlType.CheckBox, "settings.png")]
        [Description("Wiegand")]
        Privilege_AccessCredential_WEGAND,
        [Offset(59, 1)]
        [Tree(@"Settings\Credential Types", ControlType.CheckBox, "settings.png")]
        [Description("Visitor pass")]
        Privilege_AccessCredential_VisitorPass,
        [Offset(60, 1)]
        [Tree(@"Settings\Credential Types", ControlType.CheckBox, "settings.png")]
        [Description("Watch list pass")]
        Privilege_AccessCredential_WatchListPass,
        [Offset(61, 1)]
        [Tree(@"Settings\Credential Types", ControlType.CheckBox, "settings.png")]
        [Description("Excess occupancy pass")]
        Privilege_AccessCredential_ExcessOccupancyPass,
        [Offset(62, 1)]
        [Tree(@"Settings\Credential Types", ControlType.CheckBox, "settings.png")]
        [Description("Manager override pass")]
        Privilege_AccessCredential_ManagerOverridePass,
        [Offset(63, 1)]
        [Tree(@"Settings\Credential Types", ControlType.CheckBox, "settings.png")]
        [Description("Manually entered pass")]
        Privilege_AccessCredential_ManuallyEnteredPass,
        /// <summary>
        /// Value 58, offset 64, the last settings right. The next member begins the hardware rights
        /// at offset 65.
        /// </summary>
        [Offset(64, 1)]
        [Tree(@"Settings\Credential Types", ControlType.CheckBox, "settings.png")]
        [Description("Smart switch")]
        Privilege_AccessCredential_SmartSwitch,
        #endregion

        #region Hardware / Access Control Modules
        /// <summary>
        /// First of nine groups of four: a plain right followed by its Low, Medium and High
        /// variants. The order matches SecurityLevel (Normal 0, Low 1, Medium 2, High 3), so the
        /// group's first member plus the level gives the variant. For example, ViewHdwACM (59) +
        /// Medium (2) = 61, which is ViewHdwACM_M at offset 67. Normal gives the plain right
        /// itself.
        /// </summary>
        [Offset(65, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("View")]
        ViewHdwACM,
        [Offset(66, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("View (Low)")]
        ViewHdwACM_L,
        [Offset(67, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("View (Medium)")]
        ViewHdwACM_M,
        [Offset(68, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("View (High)")]
        ViewHdwACM_H,
        /// <summary>
        /// Edit readers, values 63 to 66 at offsets 69 to 72. ALLOWEDITRDR + High (3) = 66, which
        /// is ALLOWEDITRDR_H at offset 72.
        /// </summary>
        [Offset(69, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Edit readers")]
        ALLOWEDITRDR,
        [Offset(70, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Edit readers (Low)")]
        ALLOWEDITRDR_L,
        [Offset(71, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Edit readers (Medium)")]
        ALLOWEDITRDR_M,
        [Offset(72, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Edit readers (High)")]
        ALLOWEDITRDR_H,
        /// <summary>
        /// Assign readers, values 67 to 70 at offsets 73 to 76. With Normal (0) the sum is the
        /// plain right itself, ALLOWASSIGNRDR at 67.
        /// </summary>
        [Offset(73, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Assign readers")]
        ALLOWASSIGNRDR,
        [Offset(74, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Assign readers (Low)")]
        ALLOWASSIGNRDR_L,
        [Offset(75, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Assign readers (Medium)")]
        ALLOWASSIGNRDR_M,
        [Offset(76, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Assign readers (High)")]
        ALLOWASSIGNRDR_H,
        /// <summary>
        /// Four control groups follow back to back, each at its value plus 6: unlock 71 to 74, mask
        /// forced open 75 to 78, mask held open 79 to 82 and change mode 83 to 86. For example,
        /// AllowCtrlAcmUnlock + Low (1) = 72, which is AllowCtrlAcmUnlock_L at offset 78.
        /// </summary>
        [Offset(77, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Unlock")]
        AllowCtrlAcmUnlock,
        [Offset(78, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Unlock (Low)")]
        AllowCtrlAcmUnlock_L,
        [Offset(79, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Unlock (Medium)")]
        AllowCtrlAcmUnlock_M,
        [Offset(80, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Unlock (High)")]
        AllowCtrlAcmUnlock_H,
        /// <summary>
        /// AllowCtrlAcmForce (75) + Medium (2) = 77, which is AllowCtrlAcmForce_M at offset 83.
        /// </summary>
        [Offset(81, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Mask forced open")]
        AllowCtrlAcmForce,
        [Offset(82, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Mask forced open (Low)")]
        AllowCtrlAcmForce_L,
        [Offset(83, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Mask forced open (Medium)")]
        AllowCtrlAcmForce_M,
        [Offset(84, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Mask forced open (High)")]
        AllowCtrlAcmForce_H,
        /// <summary>
        /// AllowCtrlAcmHeld (79) + High (3) = 82, which is AllowCtrlAcmHeld_H at offset 88.
        /// </summary>
        [Offset(85, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Mask held open")]
        AllowCtrlAcmHeld,
        [Offset(86, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Mask held open (Low)")]
        AllowCtrlAcmHeld_L,
        [Offset(87, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Mask held open (Medium)")]
        AllowCtrlAcmHeld_M,
        [Offset(88, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Mask held open (High)")]
        AllowCtrlAcmHeld_H,
        /// <summary>
        /// AllowCtrlAcmMode (83) + Low (1) = 84, which is AllowCtrlAcmMode_L at offset 90.
        /// </summary>
        [Offset(89, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Change mode")]
        AllowCtrlAcmMode,
        [Offset(90, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Change mode (Low)")]
        AllowCtrlAcmMode_L,
        [Offset(91, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Change mode (Medium)")]
        AllowCtrlAcmMode_M,
        [Offset(92, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Change mode (High)")]
        AllowCtrlAcmMode_H,
        /// <summary>
        /// Trace, values 87 to 90 at offsets 93 to 96. TraceACM + Medium (2) = 89, which is
        /// TraceACM_M at offset 95.
        /// </summary>
        [Offset(93, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Trace")]
        TraceACM,
        [Offset(94, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Trace (Low)")]
        TraceACM_L,
        [Offset(95, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Trace (Medium)")]
        TraceACM_M,
        [Offset(96, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Trace (High)")]
        TraceACM_H,
        /// <summary>
        /// The variants in this group carry the suffixes L, M and H without an underscore. By
        /// position they still follow the same order, so 91 + Medium (2) = 93 is RqrCtrlTextACMM at
        /// offset 99.
        /// </summary>
        [Offset(97, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Require control text")]
        RqrCtrlTextACM,
        [Offset(98, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Require control text (Low)")]
        RqrCtrlTextACML,
        [Offset(99, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Require control text (Medium)")]
        RqrCtrlTextACMM,
        /// <summary>
        /// Value 94, offset 100, ending the nine groups of four that fill values 59 to 94.
        /// </summary>
        [Offset(100, 1)]
        [Tree(@"Hardware\Access Control Modules", ControlType.CheckBox, "hardware.png")]
        [Description("Require control text (High)")]
        RqrCtrlTextACMH,
        #endregion

        #region Hardware
        /// <summary>
        /// Six single bits directly under the Hardware node, values 95 to 100 at offsets 101 to
        /// 106. None has level variants, so adding a security level to one of them gives a
        /// different right, not a variant.
        /// </summary>
        [Offset(101, 1)]
        [Tree(@"Hardware", ControlType.CheckBox, "hardware.png")]
        [Description("Full hardware access")]
        HardwareFull,
        [Offset(102, 1)]
        [Tree(@"Hardware", ControlType.CheckBox, "hardware.png")]
        [Description("Kone hardware")]
        HardwareKones,
        [Offset(103, 1)]
        [Tree(@"Hardware", ControlType.CheckBox, "hardware.png")]
        [Description("Unlock and lock areas")]
        CanUnlockAndLockAreas,
        [Offset(104, 1)]
        [Tree(@"Hardware", ControlType.CheckBox, "hardware.png")]
        [Description("Special access levels")]
        SpecialAccessLevelAssigned,
        [Offset(105, 1)]
        [Tree(@"Hardware", ControlType.CheckBox, "hardware.png")]
        [Description("Isonas administration")]
        AdminSysAdmin,
        [Offset(106, 1)]
        [Tree(@"Hardware", ControlType.CheckBox, "hardware.png")]
        [Description("Biometric units")]
        BiometricsUnitsLevel5,
        #endregion

        #region Access Levels
        /// <summary>
        /// Access level rights, values 101 to 111 at offsets 107 to 117. The text the editor shows
        /// comes from Description, not from the member name: Edit_Groups reads 'Assign access level
        /// groups' and Delete reads 'Delete access level groups'.
        /// </summary>
        [Offset(107, 1)]
        [Tree(@"Access Levels", ControlType.CheckBox, "accesslevels.png")]
        [Description("View access level groups")]
        AccessLevelGroups,
        [Offset(108, 1)]
        [Tree(@"Access Levels", ControlType.CheckBox, "accesslevels.png")]
        [Description("Edit access level groups")]
        EditAccessLevelGroup,
        [Offset(109, 1)]
        [Tree(@"Access Levels", ControlType.CheckBox, "accesslevels.png")]
        [Description("Assign access level groups")]
        Edit_Groups,
        [Offset(110, 1)]
        [Tree(@"Access Levels", ControlType.CheckBox, "accesslevels.png")]
        [Description("Assign access groups")]
        AssignAccessGroup,
        [Offset(111, 1)]
        [Tree(@"Access Levels", ControlType.CheckBox, "accesslevels.png")]
        [Description("Delete access level group items")]
        AccessLevelGroupDeleteItems,
        [Offset(112, 1)]
        [Tree(@"Access Levels", ControlType.CheckBox, "accesslevels.png")]
        [Description("Delete access level groups")]
        Delete,
        [Offset(113, 1)]
        [Tree(@"Access Levels", ControlType.CheckBox, "accesslevels.png")]
        [Description("Access users")]
        AccessUser,
        /// <summary>
        /// A level group of four like the module groups, with variants named _Low, _Medium and
        /// _High. AssignAxsLvl (108) + High (3) = 111, which is AssignAxsLvl_High at offset 117.
        /// </summary>
        [Offset(114, 1)]
        [Tree(@"Access Levels", ControlType.CheckBox, "accesslevels.png")]
        [Description("Assign access levels")]
        AssignAxsLvl,
        [Offset(115, 1)]
        [Tree(@"Access Levels", ControlType.CheckBox, "accesslevels.png")]
        [Description("Assign access levels (Low)")]
        AssignAxsLvl_Low,
        [Offset(116, 1)]
        [Tree(@"Access Levels", ControlType.CheckBox, "accesslevels.png")]
        [Description("Assign access levels (Medium)")]
        AssignAxsLvl_Medium,
        [Offset(117, 1)]
        [Tree(@"Access Levels", ControlType.CheckBox, "accesslevels.png")]
        [Description("Assign access levels (High)")]
        AssignAxsLvl_High,
        #endregion

        #region Alarms / Acknowledge
        /// <summary>
        /// Fifteen acknowledge bits, one per priority, values 112 to 126 at offsets 118 to 132. The
        /// digit in each name is the priority minus one, while the text gives the priority itself.
        /// For priority 5, AcknowledgeLevel0Alarms (112) + 4 = 116, which is
        /// AcknowledgeLevel4Alarms at offset 122, shown as 'Priority 5'.
        /// </summary>
        [Offset(118, 1)]
        [Tree(@"Alarms\Acknowledge", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 1")]
        AcknowledgeLevel0Alarms,
        [Offset(119, 1)]
        [Tree(@"Alarms\Acknowledge", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 2")]
        AcknowledgeLevel1Alarms,
        [Offset(120, 1)]
        [Tree(@"Alarms\Acknowledge", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 3")]
        AcknowledgeLevel2Alarms,
        [Offset(121, 1)]
        [Tree(@"Alarms\Acknowledge", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 4")]
        AcknowledgeLevel3Alarms,
        [Offset(122, 1)]
        [Tree(@"Alarms\Acknowledge", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 5")]
        AcknowledgeLevel4Alarms,
        [Offset(123, 1)]
        [Tree(@"Alarms\Acknowledge", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 6")]
        AcknowledgeLevel5Alarms,
        [Offset(124, 1)]
        [Tree(@"Alarms\Acknowledge", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 7")]
        AcknowledgeLevel6Alarms,
        [Offset(125, 1)]
        [Tree(@"Alarms\Acknowledge", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 8")]
        AcknowledgeLevel7Alarms,
        /// <summary>
        /// Priority 9: value 120, offset 126. In this run the offset is always the priority plus
        /// 117.
        /// </summary>
        [Offset(126, 1)]
        [Tree(@"Alarms\Acknowledge", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 9")]
        AcknowledgeLevel8Alarms,
        [Offset(127, 1)]
        [Tree(@"Alarms\Acknowledge", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 10")]
        AcknowledgeLevel9Alarms,
        [Offset(128, 1)]
        [Tree(@"Alarms\Acknowledge", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 11")]
        AcknowledgeLevel10Alarms,
        [Offset(129, 1)]
        [Tree(@"Alarms\Acknowledge", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 12")]
        AcknowledgeLevel11Alarms,
        [Offset(130, 1)]
        [Tree(@"Alarms\Acknowledge", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 13")]
        AcknowledgeLevel12Alarms,
        [Offset(131, 1)]
        [Tree(@"Alarms\Acknowledge", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 14")]
        AcknowledgeLevel13Alarms,
        /// <summary>
        /// Priority 15 ends the run at value 126, offset 132. Priority 16 would land on
        /// AllowSpecialDispatch, so only priorities 1 to 15 stay inside this run.
        /// </summary>
        [Offset(132, 1)]
        [Tree(@"Alarms\Acknowledge", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 15")]
        AcknowledgeLevel14Alarms,
        #endregion

        #region Alarms / Special Dispatch
        /// <summary>
        /// Special dispatch per priority, values 127 to 141 at offsets 133 to 147, where the offset
        /// is the priority plus 132. The first member has no number and the rest carry the priority
        /// itself. AllowSpecialDispatch + (priority - 1) still reaches them: priority 9 gives 135,
        /// which is AllowSpecialDispatch9 at offset 141.
        /// </summary>
        [Offset(133, 1)]
        [Tree(@"Alarms\Special Dispatch", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 1")]
        AllowSpecialDispatch,
        [Offset(134, 1)]
        [Tree(@"Alarms\Special Dispatch", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 2")]
        AllowSpecialDispatch2,
        [Offset(135, 1)]
        [Tree(@"Alarms\Special Dispatch", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 3")]
        AllowSpecialDispatch3,
        [Offset(136, 1)]
        [Tree(@"Alarms\Special Dispatch", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 4")]
        AllowSpecialDispatch4,
        [Offset(137, 1)]
        [Tree(@"Alarms\Special Dispatch", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 5")]
        AllowSpecialDispatch5,
        [Offset(138, 1)]
        [Tree(@"Alarms\Special Dispatch", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 6")]
        AllowSpecialDispatch6,
        [Offset(139, 1)]
        [Tree(@"Alarms\Special Dispatch", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 7")]
        AllowSpecialDispatch7,
        [Offset(140, 1)]
        [Tree(@"Alarms\Special Dispatch", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 8")]
        AllowSpecialDispatch8,
        [Offset(141, 1)]
        [Tree(@"Alarms\Special Dispatch", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 9")]
        AllowSpecialDispatch9,
        [Offset(142, 1)]
        [Tree(@"Alarms\Special Dispatch", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 10")]
        AllowSpecialDispatch10,
        [Offset(143, 1)]
        [Tree(@"Alarms\Special Dispatch", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 11")]
        AllowSpecialDispatch11,
        [Offset(144, 1)]
        [Tree(@"Alarms\Special Dispatch", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 12")]
        AllowSpecialDispatch12,
        [Offset(145, 1)]
        [Tree(@"Alarms\Special Dispatch", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 13")]
        AllowSpecialDispatch13,
        [Offset(146, 1)]
        [Tree(@"Alarms\Special Dispatch", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 14")]
        AllowSpecialDispatch14,
        /// <summary>
        /// Priority 15: value 141, offset 147. The next value, 142, already belongs to
        /// DismissAlarms.
        /// </summary>
        [Offset(147, 1)]
        [Tree(@"Alarms\Special Dispatch", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 15")]
        AllowSpecialDispatch15,
        #endregion

        #region Alarms / Dismiss
        /// <summary>
        /// Dismiss per priority, values 142 to 156 at offsets 148 to 162, where the offset is the
        /// priority plus 147. The naming follows special dispatch: the first member is unnumbered.
        /// Priority 12 gives 142 + 11 = 153, which is DismissAlarms12 at offset 159.
        /// </summary>
        [Offset(148, 1)]
        [Tree(@"Alarms\Dismiss", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 1")]
        DismissAlarms,
        [Offset(149, 1)]
        [Tree(@"Alarms\Dismiss", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 2")]
        DismissAlarms2,
        [Offset(150, 1)]
        [Tree(@"Alarms\Dismiss", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 3")]
        DismissAlarms3,
        [Offset(151, 1)]
        [Tree(@"Alarms\Dismiss", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 4")]
        DismissAlarms4,
        [Offset(152, 1)]
        [Tree(@"Alarms\Dismiss", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 5")]
        DismissAlarms5,
        [Offset(153, 1)]
        [Tree(@"Alarms\Dismiss", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 6")]
        DismissAlarms6,
        [Offset(154, 1)]
        [Tree(@"Alarms\Dismiss", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 7")]
        DismissAlarms7,
        [Offset(155, 1)]
        [Tree(@"Alarms\Dismiss", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 8")]
        DismissAlarms8,
        [Offset(156, 1)]
        [Tree(@"Alarms\Dismiss", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 9")]
        DismissAlarms9,
        [Offset(157, 1)]
        [Tree(@"Alarms\Dismiss", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 10")]
        DismissAlarms10,
        [Offset(158, 1)]
        [Tree(@"Alarms\Dismiss", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 11")]
        DismissAlarms11,
        [Offset(159, 1)]
        [Tree(@"Alarms\Dismiss", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 12")]
        DismissAlarms12,
        [Offset(160, 1)]
        [Tree(@"Alarms\Dismiss", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 13")]
        DismissAlarms13,
        [Offset(161, 1)]
        [Tree(@"Alarms\Dismiss", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 14")]
        DismissAlarms14,
        [Offset(162, 1)]
        [Tree(@"Alarms\Dismiss", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 15")]
        DismissAlarms15,
        #endregion

        #region Alarms / General
        /// <summary>
        /// General alarms per priority, values 157 to 171 at offsets 163 to 177, where the offset
        /// is the priority plus 162. Here every member, the first included, carries its priority in
        /// its name. Priority 15 gives 157 + 14 = 171, which is GeneralAlarmsP15 at offset 177.
        /// </summary>
        [Offset(163, 1)]
        [Tree(@"Alarms\General", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 1")]
        GeneralAlarmsP1,
        [Offset(164, 1)]
        [Tree(@"Alarms\General", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 2")]
        GeneralAlarmsP2,
        [Offset(165, 1)]
        [Tree(@"Alarms\General", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 3")]
        GeneralAlarmsP3,
        [Offset(166, 1)]
        [Tree(@"Alarms\General", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 4")]
        GeneralAlarmsP4,
        [Offset(167, 1)]
        [Tree(@"Alarms\General", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 5")]
        GeneralAlarmsP5,
        [Offset(168, 1)]
        [Tree(@"Alarms\General", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 6")]
        GeneralAlarmsP6,
        [Offset(169, 1)]
        [Tree(@"Alarms\General", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 7")]
        GeneralAlarmsP7,
        [Offset(170, 1)]
        [Tree(@"Alarms\General", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 8")]
        GeneralAlarmsP8,
        [Offset(171, 1)]
        [Tree(@"Alarms\General", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 9")]
        GeneralAlarmsP9,
        [Offset(172, 1)]
        [Tree(@"Alarms\General", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 10")]
        GeneralAlarmsP10,
        [Offset(173, 1)]
        [Tree(@"Alarms\General", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 11")]
        GeneralAlarmsP11,
        [Offset(174, 1)]
        [Tree(@"Alarms\General", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 12")]
        GeneralAlarmsP12,
        [Offset(175, 1)]
        [Tree(@"Alarms\General", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 13")]
        GeneralAlarmsP13,
        [Offset(176, 1)]
        [Tree(@"Alarms\General", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 14")]
        GeneralAlarmsP14,
        /// <summary>
        /// Last of the four priority runs, which together cover values 112 to 171 in blocks of
        /// fifteen. In acknowledge, special dispatch, dismiss and general alike, the right for a
        /// priority is the run's first member plus (priority - 1).
        /// </summary>
        [Offset(177, 1)]
        [Tree(@"Alarms\General", ControlType.CheckBox, "alarms.png")]
        [Description("Priority 15")]
        GeneralAlarmsP15,
        #endregion

        #region Operators
        /// <summary>
        /// A single bit for the whole Operators node, value 172, offset 178.
        /// </summary>
        [Offset(178, 1)]
        [Tree(@"Operators", ControlType.CheckBox, "operators.png")]
        [Description("Operators")]
        Operators,
        #endregion

        #region Reports
        /// <summary>
        /// The only two-wide member outside Personnel\Fields: value 173, taking offsets 179 and
        /// 180. The next member therefore starts at 181, and from there on each offset is its value
        /// plus 7.
        /// </summary>
        [Offset(179, 2)]
        [Tree(@"Reports", ControlType.ComboBox, "reports.png")]
        [Description("System reports")]
        ReportsViewEditSystem,
        #endregion

        #region Reports
        /// <summary>
        /// Declared in its own Reports region with the same Tree path as the system reports right,
        /// but as a CheckBox. One Reports node therefore holds both a read/write choice and a
        /// single bit. Value 174, offset 181.
        /// </summary>
        [Offset(181, 1)]
        [Tree(@"Reports", ControlType.CheckBox, "reports.png")]
        [Description("Add new dashboards")]
        allow_addNewDashboards,
        #endregion

        #region Integrations
        /// <summary>
        /// Value 175, offset 182, the last right before the direct-command run.
        /// </summary>
        [Offset(182, 1)]
        [Tree(@"Integrations", ControlType.CheckBox, "integrations.png")]
        [Description("Integration administration")]
        IntegrationAdminPerm,
        #endregion

        #region Direct commands (one right a command, named by its DirectCommandID)
        /// <summary>
        /// Sixty-four single bits, values 176 to 239 at offsets 183 to 246. Command id n maps to
        /// DirectCmds_1 + (n - 1) and to offset 182 + n; for example, id 10 gives 185, which is
        /// DirectCmds_10 at offset 192. An id of 0 lands on IntegrationAdminPerm, and an id above
        /// 64 is past the last member. The Tree path places these rights under Hardware even though
        /// they are declared after Integrations.
        /// </summary>
        [Offset(183, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 1")]
        DirectCmds_1,
        [Offset(184, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 2")]
        DirectCmds_2,
        [Offset(185, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 3")]
        DirectCmds_3,
        [Offset(186, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 4")]
        DirectCmds_4,
        [Offset(187, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 5")]
        DirectCmds_5,
        [Offset(188, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 6")]
        DirectCmds_6,
        [Offset(189, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 7")]
        DirectCmds_7,
        [Offset(190, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 8")]
        DirectCmds_8,
        [Offset(191, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 9")]
        DirectCmds_9,
        [Offset(192, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 10")]
        DirectCmds_10,
        [Offset(193, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 11")]
        DirectCmds_11,
        [Offset(194, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 12")]
        DirectCmds_12,
        [Offset(195, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 13")]
        DirectCmds_13,
        [Offset(196, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 14")]
        DirectCmds_14,
        [Offset(197, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 15")]
        DirectCmds_15,
        /// <summary>
        /// Id 16: value 191, offset 198. Across this run the value is always the id plus 175 and
        /// the offset the id plus 182.
        /// </summary>
        [Offset(198, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 16")]
        DirectCmds_16,
        [Offset(199, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 17")]
        DirectCmds_17,
        [Offset(200, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 18")]
        DirectCmds_18,
        [Offset(201, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 19")]
        DirectCmds_19,
        [Offset(202, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 20")]
        DirectCmds_20,
        [Offset(203, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 21")]
        DirectCmds_21,
        [Offset(204, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 22")]
        DirectCmds_22,
        [Offset(205, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 23")]
        DirectCmds_23,
        [Offset(206, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 24")]
        DirectCmds_24,
        [Offset(207, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 25")]
        DirectCmds_25,
        [Offset(208, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 26")]
        DirectCmds_26,
        [Offset(209, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 27")]
        DirectCmds_27,
        [Offset(210, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 28")]
        DirectCmds_28,
        [Offset(211, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 29")]
        DirectCmds_29,
        [Offset(212, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 30")]
        DirectCmds_30,
        [Offset(213, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 31")]
        DirectCmds_31,
        /// <summary>
        /// Id 32: value 207, offset 214.
        /// </summary>
        [Offset(214, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 32")]
        DirectCmds_32,
        [Offset(215, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 33")]
        DirectCmds_33,
        [Offset(216, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 34")]
        DirectCmds_34,
        [Offset(217, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 35")]
        DirectCmds_35,
        [Offset(218, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 36")]
        DirectCmds_36,
        [Offset(219, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 37")]
        DirectCmds_37,
        [Offset(220, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 38")]
        DirectCmds_38,
        [Offset(221, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 39")]
        DirectCmds_39,
        [Offset(222, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 40")]
        DirectCmds_40,
        [Offset(223, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 41")]
        DirectCmds_41,
        [Offset(224, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 42")]
        DirectCmds_42,
        [Offset(225, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 43")]
        DirectCmds_43,
        [Offset(226, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 44")]
        DirectCmds_44,
        [Offset(227, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 45")]
        DirectCmds_45,
        [Offset(228, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 46")]
        DirectCmds_46,
        [Offset(229, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 47")]
        DirectCmds_47,
        /// <summary>
        /// Id 48: value 223, offset 230.
        /// </summary>
        [Offset(230, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 48")]
        DirectCmds_48,
        [Offset(231, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 49")]
        DirectCmds_49,
        [Offset(232, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 50")]
        DirectCmds_50,
        [Offset(233, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 51")]
        DirectCmds_51,
        [Offset(234, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 52")]
        DirectCmds_52,
        [Offset(235, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 53")]
        DirectCmds_53,
        [Offset(236, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 54")]
        DirectCmds_54,
        [Offset(237, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 55")]
        DirectCmds_55,
        [Offset(238, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 56")]
        DirectCmds_56,
        [Offset(239, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 57")]
        DirectCmds_57,
        [Offset(240, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 58")]
        DirectCmds_58,
        [Offset(241, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 59")]
        DirectCmds_59,
        [Offset(242, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 60")]
        DirectCmds_60,
        [Offset(243, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 61")]
        DirectCmds_61,
        [Offset(244, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 62")]
        DirectCmds_62,
        [Offset(245, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 63")]
        DirectCmds_63,
        /// <summary>
        /// Last member: value 239, offset 246, so the rights span offsets 0 to 246, 247 positions
        /// in all. A right added after this member takes value 240 and offset 247 without moving
        /// anything. A right added anywhere else shifts the values of every member that follows it,
        /// and the run arithmetic above depends on each run staying adjacent.
        /// </summary>
        [Offset(246, 1)]
        [Tree(@"Hardware\Direct Commands", ControlType.CheckBox, "hardware.png")]
        [Description("Direct command 64")]
        DirectCmds_64
        #endregion
    }
}
