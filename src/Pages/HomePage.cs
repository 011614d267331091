/*
 * Builds the home screen in code as a four-row, two-column grid. Every view's visibility, command
 * and data comes from a binding path on the page's binding context, which is not set here. The
 * constructor calls InitializeComponent, which creates each view and places it with AddToGrid.
 * Views added later draw over earlier ones in the same cell, so the background image goes in first
 * and the header last. Colours, styles and the converter are read from application resources while
 * the page is built, so those keys must already exist.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using PublicHousingApp.Controls;
using PublicHousingApp.Controls.Controls;
using PublicHousingApp.PageModels;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

namespace PublicHousingApp.Pages;

public partial class HomePage : ContentPage
{
    private HomePage Self;
    private Grid GridHome;
    /// <summary>
    /// Declared with new because it hides the inherited Background property of the page.
    /// </summary>
    private new Image Background;
    private StackLayout Buttons;
    private CarouselViewControl2 Details;
    private Button ShowRentalButton;
    private StackLayout ShowRentalButtonBack;
    private Button ShowMaintButton;
    private StackLayout ShowMaintButtonBack;
    private StackLayout WelcomeButton;

    public HomePage(bool isLogin)
    {
        InitializeComponent();
        // Hides the shell navigation and tab bars because the page draws its own header in row 0.
        Shell.SetNavBarIsVisible(this, false);
        Shell.SetTabBarIsVisible(this, false);
    }

    /// <summary>
    /// Bars bound to HasBarcodeData appear only when there is barcode data, and WelcomeButton uses
    /// NotConverter on the same path so it shows only when there is none. Each barcode overlay is
    /// added after the Rental and Maintenance buttons, so when visible it covers them.
    /// </summary>
    private void InitializeComponent()
    {
        Self = this;

        GridHome = new Grid
        {
            RowSpacing = 15,
            ColumnSpacing = 0,
            StyleId = "Homepage",
            Margin = new Thickness(0),
            RowDefinitions =
            {
                new RowDefinition(),
                new RowDefinition { Height = new GridLength(30) },
                new RowDefinition { Height = new GridLength(220, GridUnitType.Star) },
                new RowDefinition { Height = GridLength.Auto }
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(),
                new ColumnDefinition()
            }
        };

        Background = new Image
        {
            Source = ImageSource.FromFile("HomeBack.jpg"),
            Aspect = Aspect.AspectFill,
            Margin = new Thickness(-5, 0, -5, -5)
        };
        AddToGrid(Background, 0, 0, rowSpan: 4, columnSpan: 2);

        var buttonsBackground = new BoxView
        {
            BackgroundColor = Colors.White,
            Color = Colors.White,
            Opacity = 0.8,
            Margin = new Thickness(0, -20, 0, 0)
        };
        buttonsBackground.SetBinding(VisualElement.IsVisibleProperty, "HasBarcodeData");
        AddToGrid(buttonsBackground, 1, 0, columnSpan: 2);

        Buttons = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Spacing = 0,
            HorizontalOptions = LayoutOptions.Fill,
            Margin = new Thickness(15, -20, 15, 0)
        };
        Buttons.SetBinding(VisualElement.IsVisibleProperty, "HasBarcodeData");

        var detailsTap = new TapGestureRecognizer();
        detailsTap.SetBinding(TapGestureRecognizer.CommandProperty, "DetailsCommand");
        var detailsImage = new Image
        {
            Source = ImageSource.FromFile("info.png"),
            WidthRequest = 30,
            HeightRequest = 30
        };
        detailsImage.GestureRecognizers.Add(detailsTap);
        Buttons.Children.Add(detailsImage);

        var addLoginTap = new TapGestureRecognizer();
        addLoginTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddLoginCommand");
        var addLoginImage = new Image
        {
            Source = ImageSource.FromFile("add.png"),
            WidthRequest = 30,
            HeightRequest = 30
        };
        addLoginImage.GestureRecognizers.Add(addLoginTap);
        Buttons.Children.Add(addLoginImage);

        var signOutButton = new BorderlessButton
        {
            Text = "Sign out",
            HorizontalOptions = LayoutOptions.EndAndExpand,
            VerticalOptions = LayoutOptions.Center
        };
        signOutButton.SetBinding(Button.CommandProperty, "LogoutCommand");
        Buttons.Children.Add(signOutButton);

        var refreshButton = new BorderlessButton
        {
            Text = "Refresh",
            HorizontalOptions = LayoutOptions.EndAndExpand,
            VerticalOptions = LayoutOptions.Center
        };
        refreshButton.SetBinding(Button.CommandProperty, "RefreshCommand");
        Buttons.Children.Add(refreshButton);

        AddToGrid(Buttons, 1, 0, columnSpan: 2);

        AddToGrid(CreateTestModeLabel(TextAlignment.Start), 2, 0);
        AddToGrid(CreateTestModeLabel(TextAlignment.End), 2, 1);

        Details = new CarouselViewControl2
        {
            Margin = new Thickness(0, -15, 0, 5),
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            WidthRequest = 200
        };
        Details.SetBinding(ItemsView.ItemsSourceProperty, "RentalItems");
        Details.SetBinding(CarouselView.PositionProperty, new Binding("SelectedIndex", BindingMode.TwoWay));
        Details.SetBinding(VisualElement.IsVisibleProperty, "IsShowingDetails");
        Details.ItemTemplate = new DataTemplate(LoadDetailsItemTemplate);
        AddToGrid(Details, 2, 0, columnSpan: 2);

        ShowRentalButton = new Button
        {
            HeightRequest = 40,
            CornerRadius = 0,
            BackgroundColor = (Color)StaticResource("PrimaryAlternateColor"),
            Margin = new Thickness(1, 10, 1, 22)
        };
        ShowRentalButton.SetBinding(Button.CommandProperty, "ShowRentalBarcodeCommand");
        ShowRentalButton.SetBinding(VisualElement.IsVisibleProperty, "HasBarcodeData");
        AddToGrid(ShowRentalButton, 3, 0);

        ShowRentalButtonBack = CreateButtonCaption("Rental");
        AddToGrid(ShowRentalButtonBack, 3, 0);

        ShowMaintButton = new Button
        {
            HeightRequest = 40,
            CornerRadius = 0,
            BackgroundColor = (Color)StaticResource("PrimaryAlternateColor"),
            Margin = new Thickness(0, 10, 1, 22)
        };
        ShowMaintButton.SetBinding(Button.CommandProperty, "ShowMaintenanceBarcodeCommand");
        ShowMaintButton.SetBinding(VisualElement.IsVisibleProperty, "HasBarcodeData");
        AddToGrid(ShowMaintButton, 3, 1);

        ShowMaintButtonBack = CreateButtonCaption("Maintenance");
        AddToGrid(ShowMaintButtonBack, 3, 1);

        AddBarcodeOverlay("IsShowingMaintenanceBarcode", "Maintenance", "HideMaintenanceCommand");
        AddBarcodeOverlay("IsShowingRentalBarcode", "Rental", "HideRentalBarcodeCommand");

        WelcomeButton = new StackLayout
        {
            Padding = new Thickness(25),
            Margin = new Thickness(15, -50, 15, -5),
            Spacing = 10,
            VerticalOptions = LayoutOptions.End
        };
        WelcomeButton.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("HasBarcodeData", converter: (IValueConverter)StaticResource("NotConverter")));
        WelcomeButton.Children.Add(CreateWelcomeButton("Check my balance"));
        WelcomeButton.Children.Add(CreateWelcomeButton("Get payment barcode"));
        AddToGrid(WelcomeButton, 2, 0, columnSpan: 2);

        var loadingIndicator = new ActivityIndicator { InputTransparent = true };
        loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoadingData");
        AddToGrid(loadingIndicator, 2, 0, columnSpan: 2);

        var header = new Grid
        {
            StyleClass = new List<string> { "Header" },
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            BackgroundColor = (Color)StaticResource("PrimaryColor"),
            Padding = DeviceInfo.Platform == DevicePlatform.iOS ? new Thickness(0, 15, 0, 0) : new Thickness(0),
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = new GridLength(80) },
                new ColumnDefinition { Width = GridLength.Star }
            }
        };

        var headerIcon = new Image
        {
            HeightRequest = 60,
            WidthRequest = 60,
            VerticalOptions = LayoutOptions.Center,
            Source = ImageSource.FromFile("IconWhite.png"),
            Margin = new Thickness(5)
        };
        Grid.SetColumn(headerIcon, 0);
        header.Children.Add(headerIcon);

        var headerLabel = new Label
        {
            Text = "Tenant Assist Qld",
            Style = (Style)StaticResource("HeaderLabel"),
            VerticalOptions = LayoutOptions.Center,
            TextColor = Colors.White
        };
        Grid.SetColumn(headerLabel, 1);
        header.Children.Add(headerLabel);

        AddToGrid(header, 0, 0, columnSpan: 2);

        Content = GridHome;
    }

    /// <summary>
    /// DataTemplate calls this factory once for each carousel item it needs to render.
    /// </summary>
    private object LoadDetailsItemTemplate() => new RentalDetailsTemplate().LoadDataTemplate();

    /// <summary>
    /// Row and column are set before the view is added to the grid. Spans are set only when they
    /// differ from 1, because 1 is already the grid's default.
    /// </summary>
    private void AddToGrid(View view, int row, int column, int rowSpan = 1, int columnSpan = 1)
    {
        Grid.SetRow(view, row);
        Grid.SetColumn(view, column);
        if (rowSpan != 1)
            Grid.SetRowSpan(view, rowSpan);
        if (columnSpan != 1)
            Grid.SetColumnSpan(view, columnSpan);
        GridHome.Children.Add(view);
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for a missing key, and the casts at the
    /// call sites throw if the stored value has the wrong type.
    /// </summary>
    private static object StaticResource(string key) => Application.Current.Resources[key];

    /// <summary>
    /// Called twice, once per column: a start-aligned label in column 0 and an end-aligned one in
    /// column 1, both at the bottom of row 2.
    /// </summary>
    private static Label CreateTestModeLabel(TextAlignment alignment)
    {
        var label = new Label
        {
            Text = "TESTING",
            TextColor = Colors.Red,
            HorizontalTextAlignment = alignment,
            Margin = new Thickness(10, 0, 10, 60),
            VerticalOptions = LayoutOptions.End
        };
        label.SetBinding(VisualElement.IsVisibleProperty, "IsTestMode");
        return label;
    }

    /// <summary>
    /// The caption shares a cell with its button and sits above it. InputTransparent lets taps pass
    /// through to the button's command.
    /// </summary>
    private static StackLayout CreateButtonCaption(string text)
    {
        var caption = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            InputTransparent = true,
            HorizontalOptions = LayoutOptions.CenterAndExpand
        };
        caption.SetBinding(VisualElement.IsVisibleProperty, "HasBarcodeData");
        caption.Children.Add(new faLabel
        {
            Text = "\uF02A",
            Style = (Style)StaticResource("ButtonLabel")
        });
        caption.Children.Add(new Label
        {
            Text = text,
            Style = (Style)StaticResource("ButtonLabel")
        });
        return caption;
    }

    /// <summary>
    /// Adds an opaque white cover and then the panel over rows 2 and 3. Both are bound to the same
    /// flag, so they appear and disappear together. For example, "Rental" binds the barcode value
    /// to SelectedItem.Barcode.RentalBarcode and the Close button to the path passed in.
    /// </summary>
    private void AddBarcodeOverlay(string isShowingPath, string barcodeKind, string closeCommandPath)
    {
        var cover = new BoxView
        {
            Color = Colors.White,
            Opacity = 1,
            BackgroundColor = Colors.White,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        cover.SetBinding(VisualElement.IsVisibleProperty, isShowingPath);
        AddToGrid(cover, 2, 0, rowSpan: 2, columnSpan: 2);

        var panel = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center
        };
        panel.SetBinding(VisualElement.IsVisibleProperty, isShowingPath);

        var barcode = new BarcodeGeneratorView
        {
            Format = BarcodeFormat.Code128,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            HeightRequest = 60,
            ForegroundColor = Colors.DarkBlue,
            Margin = new Thickness(15)
        };
        barcode.SetBinding(BarcodeGeneratorView.ValueProperty, $"SelectedItem.Barcode.{barcodeKind}Barcode");
        panel.Children.Add(barcode);

        panel.Children.Add(new Label
        {
            Text = $"{barcodeKind} Barcode",
            HorizontalTextAlignment = TextAlignment.Center,
            HorizontalOptions = LayoutOptions.Center,
            Margin = new Thickness(15),
            FontSize = 20,
            FontAttributes = FontAttributes.Bold
        });

        // A null format shows the bound value unchanged, while the other two insert it into their
        // text, for example "BPay {0}".
        panel.Children.Add(CreateBarcodeDetailLabel($"SelectedItem.Barcode.{barcodeKind}BarcodeSubtext", null));
        panel.Children.Add(CreateBarcodeDetailLabel($"SelectedItem.Barcode.{barcodeKind}BPayBiller", "BPay Biller {0}"));
        panel.Children.Add(CreateBarcodeDetailLabel($"SelectedItem.Barcode.{barcodeKind}BPayRef", "BPay {0}"));

        var closeButton = new Button
        {
            Text = "Close",
            BackgroundColor = (Color)StaticResource("AcceptColor"),
            HeightRequest = 40,
            CornerRadius = 20,
            TextColor = Colors.White,
            WidthRequest = 200,
            HorizontalOptions = LayoutOptions.Center
        };
        closeButton.SetBinding(Button.CommandProperty, closeCommandPath);
        panel.Children.Add(closeButton);

        AddToGrid(panel, 2, 0, rowSpan: 2, columnSpan: 2);
    }

    private static Label CreateBarcodeDetailLabel(string path, string stringFormat)
    {
        var label = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            HorizontalOptions = LayoutOptions.Center,
            FontSize = 10
        };
        label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
        return label;
    }

    private static Button CreateWelcomeButton(string text)
    {
        var button = new Button
        {
            Text = text,
            BackgroundColor = Colors.White,
            HeightRequest = 40,
            CornerRadius = 20,
            TextColor = (Color)StaticResource("PrimaryColor"),
            WidthRequest = 200,
            HorizontalOptions = LayoutOptions.Center
        };
        // Both welcome buttons bind to AddLoginCommand, so they run the same command whatever
        // their caption says.
        button.SetBinding(Button.CommandProperty, "AddLoginCommand");
        return button;
    }
}
