using System.Collections;
using System.Xml;

namespace AssetList
{
    /// <summary>
    /// A quiz answered by picking structures on the model. Its XML ("dataXMLs/&lt;target&gt;_&lt;lang&gt;")
    /// names the scene, layer and timeline on the root element; each question's answers are the
    /// IDs of the structures that count as correct.
    /// </summary>
    public class SelectionQuiz : Quiz
    {
        public new class QuizData : Quiz.QuizData
        {
            public string scene;
            public bool male;
            public string timeline;

            protected override void AddQuestion(XmlTextReader reader)
            {
                if (reader.Read())
                {
                    questions.Add(new Question(reader.Value));
                }
            }
        }

        public SelectionQuiz(string n, string cNum, string vNum, string trgt, string thumb, string keyName, string q) : base(n, cNum, vNum, trgt, thumb, keyName, q)
        {
        }

        public override string animTarget
        {
            get
            {
                return "quizNoBG";
            }
        }

        public override bool isSelectQuiz
        {
            get
            {
                return true;
            }
        }

        protected override string targetPath
        {
            get
            {
                return base.targetPath + "_" + Localizer.currentLanguage;
            }
        }

        public override IEnumerator Execute(System.Action onComplete)
        {
            GUIMisc.interactable = false;
            // Picks on the model select structures, whatever view set its own way before.
            SelectionFunctions.instance.activeSelectionStrategy = new BasicModelSelection();
            RateRegisterDialogBox.IncrementRateCounter();
            QuizData data = new QuizData();
            // The root element's attributes set up the scene; parsing then starts at the first
            // question, as for multiple choice.
            yield return SystemLoader.instance.StartCoroutine(LoadAndParse(delegate (XmlTextReader reader)
            {
                while (reader.Read() && reader.NodeType != XmlNodeType.Element) { }
                data.scene = reader.GetAttribute("scene");
                data.male = reader.GetAttribute("male") != null;
                data.timeline = reader.GetAttribute("timeline");
                while ((reader.NodeType != XmlNodeType.Element || reader.Name != "question") && reader.Read()) { }
            }, data));
            yield return SystemLoader.instance.StartCoroutine(QuizManager.instance.LoadQuiz(id, index, name, true, lastInSystem, (float s) => { lastScore = s; }, data));
            if (onComplete != null)
            {
                onComplete();
            }
            OnboardingManager.instance.doReactiveOnboarding("ob_quizzes");
        }

        protected override IEnumerator ProcessNode(XmlTextReader reader, object[] attrs)
        {
            (attrs[0] as QuizData).LoadQuestion(reader);
            yield return null;
        }
    }
}
