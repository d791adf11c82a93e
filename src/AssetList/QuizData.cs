/*
 * A base parser that turns quiz XML into Question objects. Subclasses decide how a prompt becomes
 * a question and may extend how answers are added.
 */
namespace AssetList {
	public abstract partial class Quiz : ChapterOrQuiz {
		public abstract class QuizData {
			public QuizData() {
				questions = new System.Collections.Generic.List<Question>();
			}
			public System.Collections.Generic.List<Question> questions { get; protected set; }

			/// <summary>
			/// Skips to the prompt element, then treats every other element up to the next question
			/// element as an answer. The reader is left on that question element.
			/// </summary>
			public virtual void LoadQuestion(System.Xml.XmlTextReader reader) {
				while((reader.NodeType != System.Xml.XmlNodeType.Element || reader.Name != "prompt") && reader.Read()) { }
				AddQuestion(reader);
				while(reader.Read()) {
					if(reader.NodeType == System.Xml.XmlNodeType.Element && reader.Name == "question") {
						break;
					} else if(reader.NodeType == System.Xml.XmlNodeType.Element) {
						AddAnswer(reader);
					}
				}
			}

			protected abstract void AddQuestion(System.Xml.XmlTextReader reader);

			protected virtual void AddAnswer(System.Xml.XmlTextReader reader) {
				if(reader.Read()) {
					questions[questions.Count - 1].answers.Add(reader.Value);
				}
			}
		}
	}
}
