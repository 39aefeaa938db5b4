// Stand-in for the MSHTML interop interfaces (Internet Explorer's page engine), which no
// registry serves and which Mono has no engine behind. It holds only the members the program
// calls; under Mono the WebBrowser has no page, so nothing ever hands out these interfaces.
namespace mshtml
{
	public interface IHTMLDocument2
	{
		IHTMLWindow2 parentWindow { get; }
	}

	public interface IHTMLWindow2
	{
		object execScript(string code, string language);
	}
}
