/*
 * A multiple-choice question whose correctAnswer shows the answer at index correct, which stays 0
 * unless an answer is marked.
 */
namespace AssetList {
	public partial class MCQuiz : Quiz {
		public class Question : Quiz.Question {
			public int correct;

			public Question(string p) : base(p) { }

			public override string correctAnswer {
				get {
					return "\t<b>" + Localizer.Get("correct_answer") + "</b> " + answers[correct];
				}
			}
		}
	}
}
