/*
 * Supplies the message for one validation rule from resources. Required-field rules fall back to
 * the built-in required-field message when their key yields nothing usable. The first lookup
 * records whether the key exists, and once the key is known to be missing, later calls skip the
 * resource lookup entirely.
 */
using VELTETOR.Enterprise.Xpo.Localization;

namespace VELTETOR.Enterprise.BusinessModelling.Globalization;

public class ResourceRuleTranslation : ResourceTranslation, IRuleTranslation
{
    public ResourceRuleTranslation(string localizationKey, bool isRequiredFieldRule)
    {
        _localizationKey      = localizationKey;
        _isRequiredFieldRule  = isRequiredFieldRule;
    }

    /// <summary>
    /// Example: a required-field rule whose key is absent returns the built-in message on every
    /// call. A present key with a blank value also returns the built-in message for such rules. For
    /// other rules, a blank value is returned as is on the first call and as null on later calls.
    /// The state is set by the first call, whatever language that call asked for.
    /// </summary>
    public string? GetMessage(string? language = null)
    {
        if (_keyState == RuleKeyState.KeyNotFound)
        {
            if (_isRequiredFieldRule)
            {
                return LocalizationResource
                    .VELTETOR_ELRIVIO_Xpo_Validation_ValidationRule_UpdateLocalization_RuleRequiredField;
            }

            return null;
        }

        if (_keyState == RuleKeyState.KeyFound)
        {
            var message = GetValueFromResource(_localizationKey, language);
            if (!string.IsNullOrWhiteSpace(message))
            {
                return message;
            }

            if (_isRequiredFieldRule)
            {
                return LocalizationResource
                    .VELTETOR_ELRIVIO_Xpo_Validation_ValidationRule_UpdateLocalization_RuleRequiredField;
            }

            return null;
        }
        else
        {
            var message = GetValueFromResource(_localizationKey, language);
            if (message == null)
            {
                _keyState = RuleKeyState.KeyNotFound;
            }
            else
            {
                _keyState = RuleKeyState.KeyFound;

                if (string.IsNullOrWhiteSpace(message))
                {
                    if (_isRequiredFieldRule)
                    {
                        message = LocalizationResource
                            .VELTETOR_ELRIVIO_Xpo_Validation_ValidationRule_UpdateLocalization_RuleRequiredField;
                    }
                }
            }

            return message;
        }
    }

    /// <summary>
    /// Default means no lookup has happened yet.
    /// </summary>
    private enum RuleKeyState : byte
    {
        Default = 0,
        KeyFound = 1,
        KeyNotFound = 2,
    }

    private readonly string _localizationKey;
    private readonly bool   _isRequiredFieldRule;
    private RuleKeyState _keyState;
}
