/*
 * Wires page lifecycle events to view-model commands through bindings, so a view model can react
 * without code-behind. The base page binds Appearing and Disappearing to OnAppearingCommand and
 * OnDisappearingCommand on whatever BindingContext is set. The generic page also fires
 * PrepareCommand when the BindingContext changes, passing the constructor's parameter.
 */
using LeistungApp.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LeistungApp.Views.Base
{
    [Preserve(AllMembers = true)]
    public class BaseContentPage : ContentPage
    {
        public BaseContentPage()
        {
            var appearingBehavior = new EventToCommandBehavior { EventName = nameof(Appearing) };
            appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("OnAppearingCommand"));
            Behaviors.Add(appearingBehavior);
            var disappearingBehavior = new EventToCommandBehavior { EventName = nameof(Disappearing) };
            disappearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("OnDisappearingCommand"));
            Behaviors.Add(disappearingBehavior);
        }
    }

    [Preserve(AllMembers = true)]
    public class BaseContentPage<TParameter> : BaseContentPage
    {
        public TParameter Parameter { get; }

        public BaseContentPage(TParameter parameter)
        {
            Parameter = parameter;
            var prepareBehavior = new EventToCommandBehavior { EventName = nameof(BindingContextChanged) };
            prepareBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("PrepareCommand"));
            // The parameter binding uses the page itself as its source, so it stays fixed when the
            // BindingContext is replaced.
            prepareBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding(nameof(Parameter), source: this));
            Behaviors.Add(prepareBehavior);
        }
    }
}
