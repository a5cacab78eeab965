// Stand-in for the FFImageLoading.Forms package (CachedImage), which no registry here serves.
// It only holds what the pages set; loading, caching and transforming the picture is a
// renderer's work, and there is no renderer here.
using System;
using System.Collections.Generic;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
	public class CachedImage : View
	{
		public static readonly BindableProperty SourceProperty =
			BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage));

		public ImageSource Source
		{
			get { return (ImageSource)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		public Aspect Aspect { get; set; }

		public TimeSpan? CacheDuration { get; set; }

		public CacheType? CacheType { get; set; }

		public bool DownsampleToViewSize { get; set; }

		public bool TransparencyEnabled { get; set; }

		public ImageSource LoadingPlaceholder { get; set; }

		public ImageSource ErrorPlaceholder { get; set; }

		public bool FadeAnimationEnabled { get; set; }

		public List<ITransformation> Transformations { get; set; }

		public bool TransformPlaceholders { get; set; }

		public int RetryCount { get; set; }

		public int RetryDelay { get; set; }
	}
}

namespace FFImageLoading.Cache
{
	public enum CacheType
	{
		Disk
	}
}

namespace FFImageLoading.Work
{
	/// <summary>
	/// A change applied to a picture once it is loaded.
	/// </summary>
	public interface ITransformation
	{
	}
}

namespace FFImageLoading.Transformations
{
	public class CircleTransformation : ITransformation
	{
	}

	public class RoundedTransformation : ITransformation
	{
		public RoundedTransformation(double radius)
		{
			Radius = radius;
		}

		public double Radius { get; }
	}
}
