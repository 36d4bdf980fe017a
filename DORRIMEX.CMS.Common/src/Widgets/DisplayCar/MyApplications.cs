
/*
 * Page widget type adding no settings of its own to PageWidget.
 */
namespace DORRIMEX.CMS.Common.Widgets.DisplayCar;

public class MyApplications : PageWidget
{
}
