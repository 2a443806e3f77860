/*
 * Gives derived view models property-change notification inherited from CommunityToolkit's
 * ObservableObject.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SelmeMex.ViewModel;
public class ViewModelBase : ObservableObject
{
    public ViewModelBase()
    {
    }

}
