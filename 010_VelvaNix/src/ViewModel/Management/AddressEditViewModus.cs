/*
 * Two view modes, Address and Edit, with Address as default.
 */
namespace VelvaNix.ViewModel.Management
{
    public enum AddressEditViewModus
    {
        Address,
        Edit
    }
}
