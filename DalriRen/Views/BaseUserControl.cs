/*
 * User control that fades itself in each time it becomes visible, and exposes its Loaded event and
 * DataContext through the IView members. The constructor sets opacity to zero, so the control
 * stays transparent until the visibility handler runs a storyboard from 0 to 1. The Completed
 * handler then sets the base opacity to 1, because the animation's Stop fill behavior would
 * otherwise drop the value back to zero.
 */
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DalriRen.Views
{
    /// <summary>
    /// 
    /// Another UI base Class 
    /// with FadeIn Animation
    /// 
    /// </summary>
    public class BaseUserControl : UserControl, IView
    {
        public BaseUserControl()
        {
            IsVisibleChanged += OnIsVisibleChanged;
            Loaded += (sender, e) => OnLoaded?.Invoke(sender, e);
            Opacity = 0;
        }

        public event EventHandler OnLoaded;

       

        /// <summary>
		/// see https://msdn.microsoft.com/en-us/library/bb613594(v=vs.100).aspx
		/// </summary>
		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hiding does nothing here, because opacity is reset to zero at the next show.
            if ((bool)e.NewValue == false)
                return;

            var fromOpacity = 0d;
            var toOpacity = 1d;
            Opacity = fromOpacity;

            // After a 0.1 s delay, the 0.15 s duration plays at half speed, so the fade lasts
            // about 0.3 s.
            var fromAnimation = new DoubleAnimation
            {
                From = fromOpacity,
                To = toOpacity,
                FillBehavior = FillBehavior.Stop,
                BeginTime = TimeSpan.FromSeconds(0.1),
                SpeedRatio = 0.5,
                Duration = new Duration(TimeSpan.FromSeconds(0.15)),
            };

            var storyboard = new Storyboard
            {
                Children = { fromAnimation },
            };

            Storyboard.SetTarget(fromAnimation, this);
            Storyboard.SetTargetProperty(fromAnimation, new PropertyPath(OpacityProperty));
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
