/*
 * A base quiz asset that keeps the last score in PlayerPrefs under a key derived from keyName. The
 * score is loaded on construction and saved on every set.
 */
using UnityEngine;

namespace AssetList {
	public abstract partial class Quiz : ChapterOrQuiz {
		public override void BackButtonFunctionality() {
			MonoBehaviourSingleton<QuizManager>.instance.Exit();
		}
		
		private float m_LastScore;
		private string playerPrefsKey;

		public Quiz(string n, string cNum, string vNum, string trgt, string thumb, string keyName, int q) : base(keyName, n, cNum, vNum, trgt, thumb) {
			totalQs = q;
			playerPrefsKey = "_quiz_scores_" + keyName;
			m_LastScore = PlayerPrefs.GetInt(playerPrefsKey, 0);
		}
		/// <summary>
		/// This overload converts q with Convert.ToInt32, so text that is not numeric throws.
		/// </summary>
		public Quiz(string n, string cNum, string vNum, string trgt, string thumb, string keyName, string q) :
		this(n, cNum, vNum, trgt, thumb, keyName, System.Convert.ToInt32(q)){
		}

		public bool lastInSystem { get; set; }
		public float totalQs { get; private set; }
		public float lastScore {
			get { return m_LastScore; }
			set {
				m_LastScore = value;
				// The score is saved as a truncated int, so 87.9 persists as 87, while the
				// in-memory value stays 87.9 until the next load.
				PlayerPrefs.SetInt(playerPrefsKey, (int)value);
			}
		}
		protected override string thumbnailPath { get { return string.Empty; } }
		public override int contentIconID {
			get {
				return isSelectQuiz ? 0 : -1;
			}
		}
		public abstract bool isSelectQuiz { get; }
	}
}
