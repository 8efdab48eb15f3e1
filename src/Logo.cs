/*
 * Holds the settings of one splash logo, mapped to XML attributes: its position, image path,
 * screen, delay and its skip and show flags.
 */
using System.Xml.Serialization;
public class Logo {
	[XmlAttribute("position_x")]
	public int position_x = 400;
	[XmlAttribute("position_y")]
	public int position_y = 300;
	[XmlAttribute("path")]
	public string path = "menu/custom/esrb.dds";
	[XmlAttribute("screen")]
	public int screen = 1;

	//через какое количество времени надо показывать заставляку
	//чтобы не показывать исключительно в начале загрузки игры
	[XmlAttribute("sleep_sec")]
	public int sleep_sec = 4;
	[XmlAttribute("skip")]
	public bool skip = false;
	[XmlAttribute("show")]
	public bool show = true;	

	/// <summary>
	/// XmlSerializer needs this parameterless constructor, which keeps the field defaults.
	/// </summary>
	public Logo() {

	}

	public Logo(int pos_x, int pos_y, int screen_num, int sleep, string relative_path, bool do_skip, bool do_show) {
		position_x = pos_x;
		position_y = pos_y;
		screen = screen_num;
		sleep_sec = sleep;
		path = relative_path;
		skip = do_skip;
		show = do_show;
	}
}
