namespace SyriFen.YA3.WebWindow
{
	public delegate void DocumentCompleteEventHandler(object sender, DocumentCompleteEventArgs e);
}
