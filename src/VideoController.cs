/*
 * Holds display text for one graphics adapter as five string properties. Category and DisplayName
 * attributes group and label them for a property view. Instances sort by adapter name.
 */
using System;
using System.ComponentModel;
using System.Management;
namespace Plugin.EvteTor
{
	/// <summary>
	/// This class stores informaton om arbetsstationens grafikkort.
	/// </summary>
	[DisplayName("Video adapter")]
	public class VideoController : IComparable<VideoController>
	{

		[Category("Video")]
		[DisplayName("Namn")]
		public string VideoName {
			get { return _VideoName;}
			set { _VideoName = value; }
		}
		private string _VideoName;


		[Category("Video")]
		[DisplayName("Processor")]
		public string VideoCPU {
			get { return _VideoCPU;}
			set { _VideoCPU = value; }
		}
		private string _VideoCPU;


		[Category("Video")]
		[DisplayName("Läge")]
		public string VideoMode {
			get { return _VideoMode;}
			set { _VideoMode = value; }
		}
		private string _VideoMode;


		[Category("Video")]
		[DisplayName("Video RAM")]
		public string VideoMemory {
			get { return _VideoMemory;}
			set { _VideoMemory = value; }
		}
		private string _VideoMemory;


		[Category("Video")]
		[DisplayName("Status")]
		public string VideoStatus {
			get { return _VideoStatus;}
			set { _VideoStatus = value; }
		}
		private string _VideoStatus;

        #region Comparable Implementation
        /// <summary>
        /// Compare function for items, used to sort video controllers.
        /// </summary>
        /// <param name="other">Other item to compare to.</param>
        /// <returns>Compare result.</returns>
        public int CompareTo(VideoController other)
        {
            // Uses culture-aware string comparison of VideoName, so a sorted list shows adapters
            // alphabetically by name.
            return this.VideoName.CompareTo(other.VideoName);
        }
        #endregion
	}
	



}
