
/*
 * Page widget carrying the club registration information text.
 */
namespace DORRIMEX.CMS.Common.Widgets.DisplayCar;

public class ClubRegistration : PageWidget
{
    public string? ClubRegisterInfo { get; set; }
}
