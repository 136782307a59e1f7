/*
 * Equality comparer for tenant settings. It compares seven default and personnel properties with
 * Equals and ignores every other member of Tenant. Two nulls are equal; a null and a non-null are
 * not. GetHashCode combines the same seven properties, so items it treats as equal hash alike.
 */
using System.Collections.Generic;
using Flex.API.DataObjects.Settings;

namespace Flex.API.Helpers.Settings
{
    internal class TenantSettingsComparer : IEqualityComparer<Tenant>
    {
        public bool Equals(Tenant x, Tenant y)
        {
            if (ReferenceEquals(x, y))
                return true;

            // All seven properties must match. Equals is called on x's values, so a null property
            // on x would throw NullReferenceException.
            if (x != null && y != null)
                return x.DefaultActivation.Equals(y.DefaultActivation)
                    && x.DefaultFacilityCode.Equals(y.DefaultFacilityCode)
                    && x.DefaultCodeMode.Equals(y.DefaultCodeMode)
                    && x.DefaultToDeactivateNewCard.Equals(y.DefaultToDeactivateNewCard)
                    && x.PersonnelCardQuantity.Equals(y.PersonnelCardQuantity)
                    && x.PersonnelFieldPrompts.Equals(y.PersonnelFieldPrompts)
                    && x.PersonnelPictureQuantity.Equals(y.PersonnelPictureQuantity);

            return false;
        }

        public int GetHashCode(Tenant obj)
        {
            // Each hash is computed from the same seven properties that Equals compares, then
            // combined with XOR. The obj argument must not be null.
            int hashActivation = obj.DefaultActivation.GetHashCode();
            int hashFacilityCode = obj.DefaultFacilityCode.GetHashCode();
            int hashCodeMode = obj.DefaultCodeMode.GetHashCode();
            int hashDeactivate = obj.DefaultToDeactivateNewCard.GetHashCode();
            int hashCardQuantity = obj.PersonnelCardQuantity.GetHashCode();
            int hashFieldPrompts = obj.PersonnelFieldPrompts.GetHashCode();
            int hashPictureQuantity = obj.PersonnelPictureQuantity.GetHashCode();
            return hashActivation ^ hashFacilityCode ^ hashCodeMode ^ hashDeactivate ^ hashCardQuantity ^ hashFieldPrompts ^ hashPictureQuantity;
        }
    }
}
