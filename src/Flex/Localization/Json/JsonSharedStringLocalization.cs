/*
 * Forwards every lookup to one localizer that the injected factory creates with a null base name
 * and null location, adding a null-name check before each indexer delegates.
 */
using Microsoft.Extensions.Localization;

namespace Flex.Localization.Json
{
    public class JsonSharedStringLocalization : IStringLocalizer
    {
        private IStringLocalizer _localizer;

        public JsonSharedStringLocalization(IStringLocalizerFactory factory)
        {
            if (factory == null)
            {
                // The exception message is the parameter name itself, not a full sentence.
                throw new ArgumentException(nameof(factory));
            }
            // Created once here and reused for every lookup on this instance, so all callers of
            // this class share the same underlying localizer.
            this._localizer = factory.Create(null, null);
        }


        /// <inheritdoc />
        public virtual LocalizedString this[string name]
        {
            get
            {
                if (name == null)
                {
                    throw new ArgumentNullException(nameof(name));
                }

                return _localizer[name];
            }
        }

        /// <inheritdoc />
        public virtual LocalizedString this[string name, params object[] arguments]
        {
            get
            {
                if (name == null)
                {
                    throw new ArgumentNullException(nameof(name));
                }

                return _localizer[name, arguments];
            }
        }
        /// <inheritdoc />
        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
           => _localizer.GetAllStrings(includeParentCultures);


    }
}
