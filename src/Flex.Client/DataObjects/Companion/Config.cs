using System.ComponentModel;
using Flex.ChangeTracking;
using Newtonsoft.Json;

namespace Flex.Client.DataObjects.Companion
{
	/// <summary>
	/// Companion configuration that implements IEditableObject and IEditTracking by forwarding each
	/// edit call and the Track and IsChanged state to its Badging section.
	/// </summary>
	public class Config : IEditableObject, IEditTracking
    {
        /// <summary>
        /// Replacing Badging moves all tracking to the new instance, because nothing about edits is
        /// stored on Config itself.
        /// </summary>
        public BadgingSection Badging { get; set; } = new BadgingSection();
        #region IEditableObject

        public void BeginEdit()
        {
            Badging.BeginEdit();
        }

        public void CancelEdit()
        {
            Badging.CancelEdit();
        }

        public void EndEdit()
        {
            Badging.EndEdit();
        }

        public void AcceptChanges()
        {
			Badging.AcceptChanges();
		}
		#endregion

		#region IEditTracking

		/// <summary>
		/// JsonIgnore keeps the derived tracking state out of serialized config.
		/// </summary>
		[JsonIgnore]
		public bool IsChanged => Badging.IsChanged;

		[JsonIgnore]
		public bool Track
		{
			get => Badging.Track;
			set => Badging.Track = value;
		}

		[JsonIgnore]
		public EditState EditState { get; set; }

		#endregion

	}
}
