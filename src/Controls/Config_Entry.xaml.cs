/*
 * Content view whose layout is built from its XAML by InitializeComponent.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;


namespace WelvoRix.Controls;

public partial class Config_Entry : ContentView
{

	public Config_Entry()
	{
		InitializeComponent();
	}

}
