/*
 * Validates acknowledge, clear and dismiss requests for an alarm identified by AlarmID, and
 * returns failures rather than throwing. Each method looks the alarm up and stops early only if it
 * is missing. It then checks priority-based operator rights and whether a dispatch text is
 * required. Acknowledge and clear also check the alarm's current status. The right for a given
 * priority is found by offsetting a base UserRights value in PriorityToRight.
 */
using Flex.API.DataObjects.Preprocessors;
using Flex.API.Services;
using Flex.Authorization;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects.Enumerations;
using Flex.Hardware.DataObjects.MapperProfiles;
using Flex.Privileges;
using FluentValidation.Results;
using Gurock.SmartInspect;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlarmStatus = Flex.Hardware.DataObjects.Enumerations.AlarmStatus;

namespace Flex.Hardware.DataObjects.Preprocessors
{
    public class AlarmPreprocess : BasicPreprocess
    {
        /// <summary>
        /// Holds the same context instance that is passed to the base constructor.
        /// </summary>
        private readonly DraravanFusionModel _context;
        private readonly ISession _logger;

        public AlarmPreprocess(ISession<AlarmPreprocess> logger, DraravanFusionModel context, ISettingsService settings, IOperatorRightsStore operatorRights) :
            base(context, settings, operatorRights)
        {
            _context = context;
            _logger = logger;
        }

        public async Task<IEnumerable<ValidationFailure>> OnAcknowledgeAlarm(int uniqueId, string dispatchText = null)
        {
            using (_logger.TrackMethod(Level.Verbose, this, nameof(OnAcknowledgeAlarm)))
            {
                List<ValidationFailure> result = new List<ValidationFailure>();

                var alarm = _context.Alarms.FirstOrDefault(p => p.AlarmID == uniqueId);

                if (alarm == null)
                {
                    result.Add(Failure("UniqueId", $"Alarm does not exist with id of [{uniqueId}]"));
                    return result;
                }

                // Rights checks run only when the alarm has a priority; an alarm with no priority
                // is judged on its status alone.
                if (alarm.AlarmPriority != null)
                {
                    // A null right from the store skips this check rather than failing it.
                    var alarmPriorityRight = _operatorRights[PriorityToRight(UserRights.AcknowledgeLevel0Alarms, alarm.AlarmPriority.Value)];

                    if (alarmPriorityRight != null && !alarmPriorityRight.HasPermission())
                    {
                        result.Add(Failure("Priority", $"Operator is not allowed to acknowledge an alarm with a priority of [{alarm.AlarmPriority}]"));
                    }


                    // Here the dispatch text requirement applies only when settings load and
                    // AutoAlarmClear is non-zero. Clear and dismiss check it whenever no text is
                    // given.
                    var settings = await _settings.SettingsAsync();
                    if (settings != null)
                    {
                        if (settings.AutoAlarmClear != 0 && string.IsNullOrEmpty(dispatchText))
                        {
                            var dispatchTextRight = _operatorRights[PriorityToRight(UserRights.AllowSpecialDispatch, alarm.AlarmPriority.Value)];

                            if (dispatchTextRight != null && dispatchTextRight.IsRequired())
                            {
                                result.Add(Failure("dispatchText", $"Operator is required to supply a dispatch text for alarm priority of [{alarm.AlarmPriority}] [Auto Alarm Clear = {settings.AutoAlarmClear == 0}]"));
                            }
                        }
                    }
                }

                AlarmStatus status = AlarmMap.IntToAlarmStatus(alarm.AlarmStatus);
                // Alarms already acknowledged or back to normal are rejected; any other status
                // passes.
                if ((status == AlarmStatus.Acknowledge) || (status == AlarmStatus.Normal))
                {
                    result.Add(Failure("Status", $"Alarm has already been acknowledged [{status}]"));
                }

                return result;
            }
        }

        /// <summary>
        /// Uses the same acknowledge-priority right as OnAcknowledgeAlarm, and the alarm must be in
        /// Normal status before it can be cleared.
        /// </summary>
        public IEnumerable<ValidationFailure> OnClearAlarm(int uniqueId, string dispatchText = null)
        {
            using (_logger.TrackMethod(Level.Verbose, this, nameof(OnClearAlarm)))
            {
                var result = new List<ValidationFailure>();

                var alarm = _context.Alarms.FirstOrDefault(p => p.AlarmID == uniqueId);

                if (alarm == null)
                {
                    result.Add(Failure("UniqueId", $"Alarm does not exist with id of [{uniqueId}]"));
                    return result;
                }

                if (alarm.AlarmPriority != null)
                {
                    var alarmPriorityRight = _operatorRights[PriorityToRight(UserRights.AcknowledgeLevel0Alarms, alarm.AlarmPriority.Value)];
                    if (alarmPriorityRight != null && !alarmPriorityRight.HasPermission())
                    {
                        result.Add(Failure("Priority", $"Operator is not allowed to clear an alarm with a priority of [{alarm.AlarmPriority}]"));
                    }

                    // A null or empty dispatch text triggers the requirement check for the alarm's
                    // priority.
                    if (string.IsNullOrEmpty(dispatchText))
                    {
                        var dispatchTextRight = _operatorRights[PriorityToRight(UserRights.AllowSpecialDispatch, alarm.AlarmPriority.Value)];

                        if (dispatchTextRight != null && dispatchTextRight.IsRequired())
                        {
                            result.Add(Failure("dispatchText", $"Operator is required to supply a dispatch text for alarm priority of [{alarm.AlarmPriority}]"));
                        }
                    }

                }

                AlarmStatus status = AlarmMap.IntToAlarmStatus(alarm.AlarmStatus);
                if (status != AlarmStatus.Normal)
                {
                    result.Add(Failure("Status", $"Alarm has not returned to normal and can not be cleared [{status}]"));
                }

                return result;
            }
        }

        /// <summary>
        /// Checks the dismiss right for the alarm's priority and the dispatch text requirement; the
        /// alarm's status is not examined.
        /// </summary>
        public IEnumerable<ValidationFailure> OnDismissAlarm(int uniqueId, string dispatchText = null)
        {
            using (_logger.TrackMethod(Level.Verbose, this, nameof(OnDismissAlarm)))
            {
                var result = new List<ValidationFailure>();

                var alarm = _context.Alarms.FirstOrDefault(p => p.AlarmID == uniqueId);

                if (alarm == null)
                {
                    result.Add(Failure("UniqueId", $"Alarm does not exist with id of [{uniqueId}]"));
                    return result;
                }

                if (alarm.AlarmPriority != null)
                {
                    var dismiss = _operatorRights[PriorityToRight(UserRights.DismissAlarms, alarm.AlarmPriority.Value)];
                    if (dismiss != null && !dismiss.HasPermission())
                    {
                        result.Add(Failure("Priority", $"Operator is not allowed to dismiss an alarm with a priority of [{alarm.AlarmPriority}]"));
                    }

                    if (string.IsNullOrEmpty(dispatchText))
                    {
                        var dispatchTextRight = _operatorRights[PriorityToRight(UserRights.AllowSpecialDispatch, alarm.AlarmPriority.Value)];

                        if (dispatchTextRight != null && dispatchTextRight.IsRequired())
                        {
                            result.Add(Failure("dispatchText", $"Operator is required to supply a dispatch text for alarm priority of [{alarm.AlarmPriority}]"));
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Priorities 1 to 15 select the right offset from baseRight by priority minus one. For
        /// example, priority 3 gives baseRight + 2. Priority 1, and any value outside 1 to 15 such
        /// as 0 or 16, gives baseRight itself.
        /// </summary>
        private static UserRights PriorityToRight(UserRights baseRight, int priority)
        {
            if (priority < 1 || priority > 15)
            {
                return baseRight;
            }
            return baseRight + (priority - 1);
        }
    }
}
