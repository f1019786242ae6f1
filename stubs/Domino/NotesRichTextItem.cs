// Stand-in for Domino.NotesRichTextItem (the Lotus Notes/Domino COM classes, Interop.Domino). A rich text item with its embedded objects.
using System.Collections.Generic;

namespace Domino
{
	public class NotesRichTextItem : NotesItem
	{
		private readonly List<NotesEmbeddedObject> embedded = new List<NotesEmbeddedObject>();

		public NotesRichTextItem(string name) : base(name)
		{
		}

		public object EmbeddedObjects
		{
			get { lock (embedded) return embedded.ToArray(); }
		}

		/// <summary>
		/// Embeds the file at Source under the given name (the file's own name when empty).
		/// </summary>
		public NotesEmbeddedObject EmbedObject(EMBED_OBJECT Type, string Class, string Source, object Name)
		{
			NotesEmbeddedObject obj = new NotesEmbeddedObject(Type, Source, Name as string);
			lock (embedded) embedded.Add(obj);
			return obj;
		}
	}
}
