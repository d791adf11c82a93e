/*
 * Builds multiple-choice questions from XML, recording which answer is marked correct.
 */
namespace AssetList {
	public partial class MCQuiz : Quiz {
		public class QuizData : Quiz.QuizData {
			public QuizData() { }

			protected override void AddQuestion(System.Xml.XmlTextReader reader) {
				if(reader.Read()) {
					questions.Add(new Question(reader.Value));
				}
			}

			protected override void AddAnswer (System.Xml.XmlTextReader reader) {
				if(reader.GetAttribute("correct") != null) {
					(questions[questions.Count - 1] as Question).correct = questions[questions.Count - 1].answers.Count;
				}
				base.AddAnswer(reader);
			}
		}
	}
}
