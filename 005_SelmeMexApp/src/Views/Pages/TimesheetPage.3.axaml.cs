using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using CommunityToolkit.Mvvm.Messaging;
using SelmeMex.Domain.Enums;
using SelmeMex.Domain.Models;
using SelmeMex.Service.Abstractions;
using SelmeMex.ViewModel;
using SelmeMex.ViewModel.Messages;

namespace SelmeMex.App.Views.Pages;

public partial class TimesheetPage : UserControl
{
    public TimesheetPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Builds one timesheet entry row: edit action and warning mark, then
    /// date, project, hours and description.
    /// </summary>
    private Grid BuildEntryRow()
    {
        // Fixed 80 for the actions, then stars 1 : 1.6 : 0.8 : 2 (sum 5.4) share the rest. With
        // 540 px left, date gets 100, project 160, hours 80 and description 200.
        var row = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("80,*,1.6*,0.8*,2*")
        };

        var actions = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(actions, 0);
        row.Children.Add(actions);

        var editIcon = new Path
        {
            Data = Geometry.Parse("M11 4H4a2 2 0 0 0-2 2v14a2 2 0 0 0 2 2h14a2 2 0 0 0 2-2v-7 M18.5 2.5a2.121 2.121 0 0 1 3 3L12 15l-4 1 1-4Z"),
            Width = 18,
            Height = 18,
            Stretch = Stretch.Uniform,
            Stroke = this.FindResource("BrandGradient") as IBrush,
            StrokeThickness = 2,
            StrokeLineCap = PenLineCap.Round,
            StrokeJoin = PenLineJoin.Round
        };

        var editButton = new Button
        {
            Background = Brushes.Transparent,
            Padding = new Thickness(0),
            Width = 24,
            Height = 24,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
            Margin = new Thickness(6, 2, 0, 2),
            Content = editIcon
        };
        // The row's DataContext is the entry, so the command is looked up on the enclosing
        // UserControl's DataContext instead.
        editButton.Bind(Button.CommandProperty, new Binding("DataContext.EditEntryCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) }
        });
        // An empty-path binding passes the row's own DataContext, the entry, as the command
        // parameter.
        editButton.Bind(Button.CommandParameterProperty, new Binding());
        ToolTip.SetTip(editButton, "Edit");
        actions.Children.Add(editButton);

        var warning = new TextBlock
        {
            Text = "⚠",
            Foreground = new SolidColorBrush(Color.Parse("#DC2626")),
            Margin = new Thickness(2, 0, 2, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        warning.Bind(ToolTip.TipProperty, new Binding("WarningMessage"));
        // The mark stays hidden unless HasWarning is true; its tooltip text comes from
        // WarningMessage.
        warning.Bind(Visual.IsVisibleProperty, new Binding("HasWarning"));
        actions.Children.Add(warning);

        TextBlock Cell(int column, Binding text)
        {
            var cell = new TextBlock { Margin = new Thickness(10) };
            Grid.SetColumn(cell, column);
            cell.Bind(TextBlock.TextProperty, text);
            // Binding to the resource observable keeps the colour in step when AppForeground
            // changes; a one-time lookup would not.
            cell.Bind(TextBlock.ForegroundProperty, cell.GetResourceObservable("AppForeground"));
            row.Children.Add(cell);
            return cell;
        }

        // Day-first order, four-digit year.
        Cell(1, new Binding("Date") { StringFormat = "{0:dd/MM/yyyy}" });
        // Only the project column wraps; the other cells stay on one line.
        Cell(2, new Binding("ProjectName")).TextWrapping = TextWrapping.Wrap;
        Cell(3, new Binding("Hours"));
        Cell(4, new Binding("Description"));

        return row;
    }
}
