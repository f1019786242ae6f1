// Stand-in for Domino.NotesEmbeddedObject (the Lotus Notes/Domino COM classes, Interop.Domino). An attachment or object in rich text; it keeps the bytes of the embedded file.
using System.IO;

namespace Domino
{
	public class NotesEmbeddedObject
	{
		private readonly byte[] content;

		public NotesEmbeddedObject(EMBED_OBJECT type, string source, string name)
		{
			this.type = type;
			Source = source;
			Name = string.IsNullOrEmpty(name) ? Path.GetFileName(source) : name;
			content = File.ReadAllBytes(source);
		}

		public EMBED_OBJECT type { get; private set; }

		public string Name { get; private set; }

		public string Source { get; private set; }

		public void ExtractFile(string Path)
		{
			File.WriteAllBytes(Path, content);
		}
	}
}
