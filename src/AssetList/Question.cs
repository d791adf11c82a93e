/*
 * A base quiz question holding a prompt and its answers in order. selectedAnswer is built from the
 * localized label when each instance is created.
 */
namespace AssetList {
	public abstract partial class Quiz : ChapterOrQuiz {
		public class Question {
			public Question(string p) {
				prompt = p;
				answers = new System.Collections.Generic.List<string>();
			}
			public string prompt { get; private set; }
			public System.Collections.Generic.List<string> answers { get; private set; }
			public string selectedAnswer = "<b>\t" + Localizer.Get("selected_answer")+ " </b> ";
			public virtual string correctAnswer { get { return string.Empty; } }
		}
	}
}
