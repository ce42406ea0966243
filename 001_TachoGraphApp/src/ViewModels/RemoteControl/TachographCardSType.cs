/*
 * Card kinds, NoCard 0 followed by driver, workshop, control and company cards numbered 1 to 4.
 */
namespace TachoGraphApp.ViewModels.RemoteControl
{
    public enum TachographCardSType
    {
        eTachographCardSType_NoCard,
        eTachographCardSType_DriverCard,
        eTachographCardSType_WorkshopCard,
        eTachographCardSType_ControlCard,
        eTachographCardSType_CompanyCard
    }
}
