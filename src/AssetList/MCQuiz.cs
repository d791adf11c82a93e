/*
 * Runs a multiple-choice quiz. Execute locks the GUI and parses the quiz XML into a QuizData, one
 * Question per question element. It then hands that data to QuizManager, whose score callback
 * writes lastScore, and finally calls onComplete. The targetPath override gives each language its
 * own XML.
 */
namespace AssetList {
	public partial class MCQuiz : Quiz {
		public MCQuiz(string n, string cNum, string vNum, string trgt, string thumb, string keyName, string q) :
		base(n, cNum, vNum, trgt, thumb, keyName, q) {
		}
		public override string animTarget { get { return "quizMC"; } }
		public override bool isSelectQuiz { get { return false; } }
		protected override string targetPath {
			get {
				// Appends the current language, so a base path "q1" with language "en" becomes
				// "q1_en".
				return base.targetPath + "_" + Localizer.currentLanguage;
			}
		}

		public override System.Collections.IEnumerator Execute(System.Action onComplete) {
			GUIMisc.interactable = false;
			RateRegisterDialogBox.IncrementRateCounter();
			QuizData data = new QuizData();
			// The preprocess delegate advances the reader to the first question element. The data
			// object goes in attrs so that ProcessNode can reach it as attrs[0].
			yield return MonoBehaviourSingleton<SystemLoader>.instance.StartCoroutine(LoadAndParse(delegate (System.Xml.XmlTextReader reader) {
				while((reader.NodeType != System.Xml.XmlNodeType.Element || reader.Name != "question") && reader.Read()) { }
			}, new object[] { data }));
			yield return MonoBehaviourSingleton<SystemLoader>.instance.StartCoroutine(MonoBehaviourSingleton<QuizManager>.instance.LoadQuiz(id, index, name, false, lastInSystem, (float s) => { lastScore = s; }, data));
			if(onComplete != null) {
				onComplete();
			}
			OnboardingManager.instance.doReactiveOnboarding("ob_quizzes");
		}

		protected override System.Collections.IEnumerator ProcessNode(System.Xml.XmlTextReader reader, object[] attrs) {
			(attrs[0] as QuizData).LoadQuestion(reader);
			yield return null;
		}
	}
}
