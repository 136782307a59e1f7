/*
 * Defines a cardholder credential record whose setters ignore writes of an unchanged value and
 * otherwise store it and raise a change notification through the EditableObject base. Create
 * builds a new record with fixed defaults, plus four values read from settings, where a tenant's
 * setting replaces the global one when segregation is on and the cardholder's tenant is found. Two
 * computed properties add no state of their own. UnlimitedUseLimit reads and writes UseLimit.
 * VacationEnabled uses VacationDuration -1 as its off marker and swaps VacationDate with a private
 * stored date when switched off.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using Flex.ChangeTracking;
using Flex.Client.DataObjects.Settings;

namespace Flex.Client.DataObjects.CardholderDetails
{
    public class Credential : EditableObject<Credential>
    {
        /// <summary>
        /// Use limit that UnlimitedUseLimit treats as unlimited, and the UseLimit every credential
        /// from Create starts with.
        /// </summary>
        private const int MaxUseLimit = 255;
        /// <summary>
        /// Default expiry setting used when settings give none or a negative value; since it is
        /// above switchoverdays it means one year (90 - 89).
        /// </summary>
        private const int baseActivation = 90;
        /// <summary>
        /// Expiry settings up to this value count as days, and larger ones count as years above it.
        /// For example, 30 gives 31 days, 90 gives 1 year and 92 gives 3 years.
        /// </summary>
        private const int switchoverdays = 89;

        //Database
        private DateTime? _activation;
        private bool? _active;
        private bool? _adaMode;
        private bool? _alwaysDownload;
        private int? _apbLocation;
        private int? _assaCredentialFormat;
        private int? _assaFacilityCode;
        private bool? _autoActivate;
        private bool? _autoDeactivate;
        private ulong? _cardNumber;
        private int? _cardType;
        private DateTime? _created;
        private int _credentialFormat;
        private int? _disabledReason;
        private bool? _dontChangeApbLocation;
        private bool? _dontChangeUseCount;
        private DateTime? _expiration;
        private int? _facilityCode;
        private string _gsaCredential;
        private int? _hostBasedMacro;
        private ulong? _hotStamp;
        private int? _issueCode;
        private bool? _isTimeAttendance;
        private DateTime? _lastAccessDate;
        private int? _lastAccessEvent;
        private string _lastAccessLocation;
        private int? _mode;
        private bool? _oneFreeApbPass;
        private string _pinCode;
        private bool? _pinExempt;
        private DateTime? _printed;
        private string _token;
        private int? _triggerCode1;
        private int? _triggerCode2;
        private int? _triggerCode3;
        private int? _triggerCode4;
        private int? _triggerCode5;
        private int? _triggerCode6;
        private int? _triggerCode7;
        private Guid? _uniqueKey;
        private DateTime? _updated;
        private int? _useLimit;
        private Guid? _personnelKey;
        private DateTime? _vacationDate;
        private int? _vacationDuration;
        private bool? _vip;
        private bool? _override;

        /// <summary>
        /// Holds the vacation date put aside while vacation is off. Switching vacation off swaps it
        /// with VacationDate, and switching it on reads it only when VacationDate is
        /// DateTime.MinValue.
        /// </summary>
        private DateTime? _previousVacationDate;

        public Credential()
        {
            // Seeded with the current time rather than DateTime.MinValue, so the DateTime.Today
            // fallback in VacationEnabled applies only after MinValue has been swapped into this
            // field.
            _previousVacationDate = DateTime.Now;
        }

        /// <summary>
        /// Every setter follows this pattern: lifted nullable equality returns early when the value
        /// is unchanged (null equals null), so only a real change raises a notification.
        /// </summary>
        public virtual DateTime? Activation { get => _activation; set { if (_activation == value) return; _activation = value; NotifyOfPropertyChange(() => Activation); } }
        public virtual bool? Active { get => _active; set { if (_active == value) return; _active = value; NotifyOfPropertyChange(() => Active); } }
        public virtual bool? AdaMode { get => _adaMode; set { if (_adaMode == value) return; _adaMode = value; NotifyOfPropertyChange(() => AdaMode); } }
        /// <summary>
        /// By default the HID will only download data if it's locally changed. 
        /// StaticDownload overrides this and  always sends data down from the Access Control
        /// System to the HID device.
        /// </summary>
        public virtual bool? AlwaysDownload { get => _alwaysDownload; set { if (_alwaysDownload == value) return; _alwaysDownload = value; NotifyOfPropertyChange(() => AlwaysDownload); } }
        public virtual int? ApbLocation { get => _apbLocation; set { if (_apbLocation == value) return; _apbLocation = value; NotifyOfPropertyChange(() => ApbLocation); } }
        public virtual int? AssaCredentialFormat { get => _assaCredentialFormat; set { if (_assaCredentialFormat == value) return; _assaCredentialFormat = value; NotifyOfPropertyChange(() => AssaCredentialFormat); } }
        public virtual int? AssaFacilityCode { get => _assaFacilityCode; set { if (_assaFacilityCode == value) return; _assaFacilityCode = value; NotifyOfPropertyChange(() => AssaFacilityCode); } }
        public virtual bool? AutoActivate { get => _autoActivate; set { if (_autoActivate == value) return; _autoActivate = value; NotifyOfPropertyChange(() => AutoActivate); } }
        public virtual bool? AutoDeactivate { get => _autoDeactivate; set { if (_autoDeactivate == value) return; _autoDeactivate = value; NotifyOfPropertyChange(() => AutoDeactivate); } }
        public virtual ulong? CardNumber { get => _cardNumber; set { if (_cardNumber == value) return; _cardNumber = value; NotifyOfPropertyChange(() => CardNumber); } }
        public virtual int? CardType { get => _cardType; set { if (_cardType == value) return; _cardType = value; NotifyOfPropertyChange(() => CardType); } }
        public virtual DateTime? Created { get => _created; set { if (_created == value) return; _created = value; NotifyOfPropertyChange(() => Created); } }
        /// <summary>
        /// The only non-nullable stored int here, so it reads 0 until set, and Create sets it to 0.
        /// </summary>
        public virtual int CredentialFormat { get => _credentialFormat; set { if (_credentialFormat == value) return; _credentialFormat = value; NotifyOfPropertyChange(() => CredentialFormat); } }
        public virtual int? DisabledReason { get => _disabledReason; set { if (_disabledReason == value) return; _disabledReason = value; NotifyOfPropertyChange(() => DisabledReason); } }
        public virtual bool? DontChangeApbLocation { get => _dontChangeApbLocation; set { if (_dontChangeApbLocation == value) return; _dontChangeApbLocation = value; NotifyOfPropertyChange(() => DontChangeApbLocation); } }
        public virtual bool? DontChangeUseCount { get => _dontChangeUseCount; set { if (_dontChangeUseCount == value) return; _dontChangeUseCount = value; NotifyOfPropertyChange(() => DontChangeUseCount); } }
        public virtual DateTime? Expiration { get => _expiration; set { if (_expiration == value) return; _expiration = value; NotifyOfPropertyChange(() => Expiration); } }
        public virtual int? FacilityCode { get => _facilityCode; set { if (_facilityCode == value) return; _facilityCode = value; NotifyOfPropertyChange(() => FacilityCode); } }
        public virtual string GsaCredential { get => _gsaCredential; set { if (_gsaCredential == value) return; _gsaCredential = value; NotifyOfPropertyChange(() => GsaCredential); } }
        public virtual int? HostBasedMacro { get => _hostBasedMacro; set { if (_hostBasedMacro == value) return; _hostBasedMacro = value; NotifyOfPropertyChange(() => HostBasedMacro); } }
        public virtual ulong? HotStamp { get => _hotStamp; set { if (_hotStamp == value) return; _hotStamp = value; NotifyOfPropertyChange(() => HotStamp); } }
        public virtual int? IssueCode { get => _issueCode; set { if (_issueCode == value) return; _issueCode = value; NotifyOfPropertyChange(() => IssueCode); } }
        public virtual bool? IsTimeAttendance { get => _isTimeAttendance; set { if (_isTimeAttendance == value) return; _isTimeAttendance = value; NotifyOfPropertyChange(() => IsTimeAttendance); } }
        public virtual DateTime? LastAccessDate { get => _lastAccessDate; set { if (_lastAccessDate == value) return; _lastAccessDate = value; NotifyOfPropertyChange(() => LastAccessDate); } }
        public virtual int? LastAccessEvent { get => _lastAccessEvent; set { if (_lastAccessEvent == value) return; _lastAccessEvent = value; NotifyOfPropertyChange(() => LastAccessEvent); } }
        public virtual string LastAccessLocation { get => _lastAccessLocation; set { if (_lastAccessLocation == value) return; _lastAccessLocation = value; NotifyOfPropertyChange(() => LastAccessLocation); } }
        public virtual int? Mode { get => _mode; set { if (_mode == value) return; _mode = value; NotifyOfPropertyChange(() => Mode); } }
        public virtual bool? OneFreeApbPass { get => _oneFreeApbPass; set { if (_oneFreeApbPass == value) return; _oneFreeApbPass = value; NotifyOfPropertyChange(() => OneFreeApbPass); } }
        public virtual string PinCode { get => _pinCode; set { if (_pinCode == value) return; _pinCode = value; NotifyOfPropertyChange(() => PinCode); } }
        public virtual bool? PinExempt { get => _pinExempt; set { if (_pinExempt == value) return; _pinExempt = value; NotifyOfPropertyChange(() => PinExempt); } }
        public virtual DateTime? Printed { get => _printed; set { if (_printed == value) return; _printed = value; NotifyOfPropertyChange(() => Printed); } }
        public virtual string Token { get => _token; set { if (_token == value) return; _token = value; NotifyOfPropertyChange(() => Token); } }
        public virtual int? TriggerCode1 { get => _triggerCode1; set { if (_triggerCode1 == value) return; _triggerCode1 = value; NotifyOfPropertyChange(() => TriggerCode1); } }
        public virtual int? TriggerCode2 { get => _triggerCode2; set { if (_triggerCode2 == value) return; _triggerCode2 = value; NotifyOfPropertyChange(() => TriggerCode2); } }
        public virtual int? TriggerCode3 { get => _triggerCode3; set { if (_triggerCode3 == value) return; _triggerCode3 = value; NotifyOfPropertyChange(() => TriggerCode3); } }
        public virtual int? TriggerCode4 { get => _triggerCode4; set { if (_triggerCode4 == value) return; _triggerCode4 = value; NotifyOfPropertyChange(() => TriggerCode4); } }
        public virtual int? TriggerCode5 { get => _triggerCode5; set { if (_triggerCode5 == value) return; _triggerCode5 = value; NotifyOfPropertyChange(() => TriggerCode5); } }
        public virtual int? TriggerCode6 { get => _triggerCode6; set { if (_triggerCode6 == value) return; _triggerCode6 = value; NotifyOfPropertyChange(() => TriggerCode6); } }
        public virtual int? TriggerCode7 { get => _triggerCode7; set { if (_triggerCode7 == value) return; _triggerCode7 = value; NotifyOfPropertyChange(() => TriggerCode7); } }
        public virtual Guid? UniqueKey { get => _uniqueKey; set { if (_uniqueKey == value) return; _uniqueKey = value; NotifyOfPropertyChange(() => UniqueKey); } }
        public virtual DateTime? Updated { get => _updated; set { if (_updated == value) return; _updated = value; NotifyOfPropertyChange(() => Updated); } }
        public virtual int? UseLimit { get => _useLimit; set { if (_useLimit == value) return; _useLimit = value; NotifyOfPropertyChange(() => UseLimit); } }

        public virtual Guid? PersonnelKey { get => _personnelKey; set { if (_personnelKey == value) return; _personnelKey = value; NotifyOfPropertyChange(() => PersonnelKey); } }

        public virtual DateTime? VacationDate { get => _vacationDate; set { if (_vacationDate == value) return; _vacationDate = value; NotifyOfPropertyChange(() => VacationDate); } }
        public virtual int? VacationDuration { get => _vacationDuration; set { if (_vacationDuration == value) return; _vacationDuration = value; NotifyOfPropertyChange(() => VacationDuration); } }
        public virtual bool? Vip { get => _vip; set { if (_vip == value) return; _vip = value; NotifyOfPropertyChange(() => Vip); } }

        //Client Only
        public virtual int KeyCardID { get; set; }

        public virtual bool? Override { get => _override; set { if (_override == value) return; _override = value; NotifyOfPropertyChange(() => Override); } }

        /// <summary>
        /// The two names match the computed properties below, which only read and write UseLimit
        /// and the vacation fields.
        /// </summary>
        protected override string[] FieldsToIgnore { get; set; } = new string[] { "UnlimitedUseLimit", "VacationEnabled" };

        #region Computed Properties
        [JsonIgnore]
        public bool UnlimitedUseLimit { get => UseLimit == MaxUseLimit; set => UseLimit = value ? MaxUseLimit:1; }

        [JsonIgnore]
        public bool VacationEnabled
        {
            get
            {
                // A null duration compares false, so it reads as off; -1 means off and 0 or more
                // means on.
                return VacationDuration > -1;
            }
            set
            {
                if (value)
                {
                    // Lifted equality makes a null VacationDate unequal to MinValue, so only an
                    // explicit MinValue date is filled in here.
                    if (VacationDate == DateTime.MinValue)
                    {
                        // When the stored date is also MinValue there is nothing to restore, so
                        // today's date is used instead.
                        if (_previousVacationDate == DateTime.MinValue)
                        {
                            VacationDate = DateTime.Today;
                        }
                        else
                        {
                            VacationDate = _previousVacationDate;
                        }
                    }

                    // Only the off marker is replaced. 0 turns vacation on with zero duration, and
                    // any duration already set is kept.
                    if (VacationDuration == -1)
                    {
                        VacationDuration = 0;
                    }
                }
                else
                {
                    // Swaps the live and stored dates. With VacationDate A and stored date B,
                    // switching off leaves VacationDate B and the stored date A, so switching off
                    // twice in a row swaps them back.
                    var previousDate = VacationDate; // get the current vacation date

                    VacationDate = _previousVacationDate; // restore the current date

                    _previousVacationDate = previousDate; // update "current" for next time

                    // Setting -1 is what makes the getter report off; the date swap alone does not
                    // change it.
                    VacationDuration = -1; //for disabled
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds a new credential with a fresh Guid and the current time for Activation and
        /// Created. UseLimit starts at 255 (unlimited) and VacationDuration at -1 (off). Active,
        /// Expiration, FacilityCode and Mode are resolved from settings and the cardholder's tenant
        /// by the helpers below. Each initializer assignment runs the property setter after the
        /// constructor has seeded the stored vacation date.
        /// </summary>
        public static Credential Create(Settings.Settings settings, Cardholder cardholder)
        {
            var uniqueKey = Guid.NewGuid();
            var credential = new Credential
            {
                Activation = DateTime.Now,
                Active = DefaultToDeactivate(settings, cardholder),
                AdaMode = false,
                AlwaysDownload = false,
                ApbLocation = 0,//maps to anonymous field
                AssaCredentialFormat = -1,
                AssaFacilityCode = 0,
                AutoActivate = false,
                AutoDeactivate = false,
                Expiration = DefaultDeactivationDate(settings, cardholder),
                CardNumber = 0,
                CardType = settings.NewCredential.DefaultActivationCardType,
                Created = DateTime.Now,
                CredentialFormat = 0, //maps to anonymous field
                DisabledReason = 0,//NoReason(0),
                DontChangeApbLocation = false, //maps to anonymous field
                DontChangeUseCount = false, //maps to anonymous field
                FacilityCode = DefaultFacilityCode(settings, cardholder),
                GsaCredential = string.Empty,
                HotStamp = 0,
                HostBasedMacro = 0, //maps to anonymous field
                IssueCode = 0,
                IsTimeAttendance = false,
                Mode = DefaultCardMode(settings, cardholder),
                OneFreeApbPass = false,
                Override = false,
                PinCode = string.Empty,
                PinExempt = false,
                TriggerCode1 = 0,
                TriggerCode2 = 0,
                TriggerCode3 = 0,
                TriggerCode4 = 0,
                TriggerCode5 = 0,
                TriggerCode6 = 0,
                TriggerCode7 = 0,
                UniqueKey = uniqueKey,
                UseLimit = MaxUseLimit,
                VacationDate = DateTime.Now,
                VacationDuration = -1,
                Vip = false
            };

            return credential;
        }

        #region get defaults
        /// <summary>
        /// Returns the value for Active, so it returns the inverse of the deactivate-new-card flag.
        /// For example, a global flag of true and a tenant flag of null keep true, and the method
        /// returns false. The flag falls back to false when unset globally.
        /// </summary>
        private static bool DefaultToDeactivate(Settings.Settings settings, Cardholder cardholder)
        {
            //'set from settings for all tenants
            var defaultToDeactivate = settings.NewCredential.DefaultToDeactivate ?? false;

            // A null cardholder or a null tenant id uses tenant 0.
            var tenantId = cardholder?.TenantId ?? 0; //default to anonymous tenant

            // UsesSegregation is compared to true, so a null setting counts as off. A tenant
            // missing from Tenants leaves the global value in place.
            if (settings.Segregation.UsesSegregation == true && settings.Tenants.TryGetValue(tenantId, out Tenant tenant))
            {
                defaultToDeactivate = tenant.DefaultToDeactivateNewCard ?? defaultToDeactivate;
            }
            return !defaultToDeactivate;
        }

        private static int DefaultCardMode(Settings.Settings settings, Cardholder cardholder)
        {
            // Same global-then-tenant lookup as DefaultToDeactivate. A missing global mode gives
            // 0, and the tenant value is read from DefaultCodeMode.
            int cardMode = settings.NewCredential.DefaultCardMode ?? default;
            var tenantId = cardholder?.TenantId ?? 0; //default to anonymous tenant
            if (settings.Segregation.UsesSegregation == true && settings.Tenants.TryGetValue(tenantId, out Tenant tenant))
            {
                cardMode = tenant.DefaultCodeMode ?? cardMode;
            }
            return cardMode;
        }

        private static int DefaultFacilityCode(Settings.Settings settings, Cardholder cardholder)
        {
            // Same lookup order. An unset global facility code gives 0, and a tenant's non-null
            // code replaces it.
            int facilityCode = settings.NewCredential.DefaultFacilityCode ?? default;
            var tenantId = cardholder?.TenantId ?? 0; //default to anonymous tenant
            if (settings.Segregation.UsesSegregation == true && settings.Tenants.TryGetValue(tenantId, out Tenant tenant))
            {
                facilityCode = tenant.DefaultFacilityCode ?? facilityCode;
            }
            return facilityCode;
        }

        /// <summary>
        /// Result becomes Expiration in Create. The setting is read globally (falling back to
        /// baseActivation), then replaced by the tenant value when segregation applies, then turned
        /// into a date relative to now.
        /// </summary>
        private static DateTime DefaultDeactivationDate(Settings.Settings settings, Cardholder cardholder)
        {
            //Set default activation based on Credential settings for non-segregated 
            int activation = settings.NewCredential.DefaultActivation ?? baseActivation;

            var tenantId = cardholder?.TenantId ?? 0; //default to anonymous tenant

            //override with Tenant settings
            if (settings.Segregation.UsesSegregation == true && settings.Tenants.TryGetValue(tenantId, out Tenant tenant))
            {
                activation = tenant.DefaultActivation ?? activation;
            }

            // A negative value from either source becomes 90, which then takes the years branch
            // and gives one year from now.
            if (activation < 0) activation = baseActivation;

            if (activation <= switchoverdays)
            {
                // One extra day is added: 0 gives now plus 1 day, and 89 gives now plus 90 days.
                return DateTime.Now.AddDays(activation+1);
            }
            else
            {
                // Counts years beyond the switchover, so 90 gives 1 year and 100 gives 11 years,
                // keeping the current time of day.
                return DateTime.Now.AddYears(activation-switchoverdays);
            }
        }
        #endregion
    }
}
