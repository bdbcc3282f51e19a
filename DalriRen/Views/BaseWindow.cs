/*
 * Window base with the same fade-on-show and Loaded relay as BaseUserControl. It starts from 0.6
 * opacity rather than fully transparent, so the window is partly visible before the animation
 * begins.
 */
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace DalriRen.Views
{
	/// <summary>
	/// 
	/// Mother Class 
	/// for All the views and pages to 
	/// enable UI base AutoAssociation through DI-ContainerInstance + UI-DataTemplate-View-Mapping
	/// and UI Fade on Show Animation
	/// 
	/// </summary>
	public class BaseWindow : Window, IView
	{
		public BaseWindow()
		{
			IsVisibleChanged += OnIsVisibleChanged;
			Loaded += (sender, e) => OnLoaded?.Invoke(sender, e);
			Opacity = 0.6;
		}

		public event EventHandler OnLoaded;



		/// <summary>
		/// see https://msdn.microsoft.com/en-us/library/bb613594(v=vs.100).aspx
		/// </summary>
		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue == false)
				return;

			var fromOpacity = 0.6;
			var toOpacity = 1d;
			Opacity = fromOpacity;

			// After a 0.1 s delay, the 0.1 s duration runs at half speed, so the fade from 0.6 to
			// 1 takes about 0.2 s.
			var fromAnimation = new DoubleAnimation
			{
				From = fromOpacity,
				To = toOpacity,
				FillBehavior = FillBehavior.Stop,
				BeginTime = TimeSpan.FromSeconds(0.1),
				SpeedRatio = 0.5,
				Duration = new Duration(TimeSpan.FromSeconds(0.1)),
			};

			var storyboard = new Storyboard
			{
				Children = { fromAnimation },
			};

			Storyboard.SetTarget(fromAnimation, this);
			Storyboard.SetTargetProperty(fromAnimation, new PropertyPath(OpacityProperty));
			// FillBehavior.Stop returns opacity to its base value when the storyboard ends, so the
			// base value is set to 1 here to keep the window fully opaque.
			storyboard.Completed += delegate
			{
				Opacity = toOpacity;
			};
			storyboard.Begin();
		}




		public IViewModel Context
		{
			get { return DataContext as IViewModel; }
			set { DataContext = value; }
		}
	}


}
