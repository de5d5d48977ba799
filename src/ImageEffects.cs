/*
 * Renders a camera's image through a chain of full-screen effects: depth of field, bloom with an
 * optional dirty-lens overlay, colour correction, LUT colour grading and animated water drops.
 * Initialize points the main camera at an off-screen render texture and reads per-screen values
 * from quality settings and a settings library. OnPreRender then blits that texture through
 * downsampled temporary textures and into the final composite, and releases every temporary at the
 * end of the frame. Shader inputs are passed as global _InputSamplerN textures whose slot numbers
 * must match the chosen material pass. The colour-grading LUT is rebuilt only when something marks
 * it dirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Game;
using GameGraphics;
using GameGraphics.PostEffects;
using GameGUI;
using GameGUI.ScreenManagement;
using Platform;
using Platform.App;
using UnityEngine;
using UnityEngine.Rendering;

[ RequireComponent( typeof( Camera ) ), ExecuteInEditMode ]
public partial class ImageEffects : MonoBehaviour
{
	/// <summary>
	/// Marks the serialized settings-struct fields of this component.
	/// </summary>
	[AttributeUsage( AttributeTargets.Field )]
	public class SettingsGroup : Attribute {}

	public class IndentedGroup : PropertyAttribute {}

	public class ChannelMixer : PropertyAttribute {}

	/// <summary>
	/// Holds the smallest and largest size, in pixels, that an inspector drawer may use for each
	/// colour wheel.
	/// </summary>
	public class ColorWheelGroup : PropertyAttribute
	{
		public int minSizePerWheel = 60;
		public int maxSizePerWheel = 150;

		public ColorWheelGroup () {}

		public ColorWheelGroup ( int minSizePerWheel, int maxSizePerWheel )
		{
			this.minSizePerWheel = minSizePerWheel;
			this.maxSizePerWheel = maxSizePerWheel;
		}
	}


	/// <summary>
	/// Holds the colour used to draw a curve field. The default is white, and the four-float
	/// constructor takes RGBA.
	/// </summary>
	public class Curve : PropertyAttribute
	{
		public Color color = Color.white;

		public Curve () {}

		public Curve ( float r, float g, float b, float a )
		{
			color = new Color( r, g, b, a );
		}
	}

	//Resources
	private       GameGUI.BlurSettings                           _dofOverride;
	/// <summary>
	/// The per-screen settings entry found by Initialize. While it is null, updateDof does nothing,
	/// and OnDisable sets it back to null.
	/// </summary>
	private       GameGraphics.PostEffects.ImageEffectsSettings  _imageEffectsSettings;
	/// <summary>
	/// Off-screen target that the main camera renders into. It is the source of every effect pass
	/// and the refraction texture for the water drops.
	/// </summary>
	private RenderTexture _mainCameraRT;
	private Camera        _imageEffectsCamera;
	private Material      _material;
	private Material      _materialBlur;
	/// <summary>
	/// The blur filter whose keywords and weights were last pushed to the shaders. Whenever it
	/// differs from CurrentBlurFilter, UpdateBlurParams rebuilds them.
	/// </summary>
	private BlurFilter    _prevBlurFilter;
	private Camera        _prevMainCamera;
	/// <summary>
	/// Resolution of the main render texture after the general downsample. Effect textures divide
	/// it again by CurrentDownsample.
	/// </summary>
	private Vector2       _screenSize;
	private Texture2D     _colorCorrectionRamp;
	/// <summary>
	/// Set by SetDirty. It makes the next OnPreRender with colour grading enabled rebake the
	/// internal LUT.
	/// </summary>
	private bool          _dirty;
	/// <summary>
	/// Every temporary render texture taken during a frame goes in here, so that ClearTempRT can
	/// release them all once the frame is composited.
	/// </summary>
	private List<RenderTexture> _tempRT = new List<RenderTexture>();


	const string LogTag = "ImageEffects";

	/// <summary>
	/// Values 0 to 5 are the Gaussian kernels and 6 to 8 the Kawase variants. On Metal, Blur uses
	/// the Gaussian value itself as the blur material's pass index.
	/// </summary>
	public enum BlurFilter
	{
		Gaussian7x7 = 0,
		Gaussian9x9 = 1,
		Gaussian11x11 = 2,
		Gaussian13x13 = 3,
		Gaussian15x15 = 4,
		Gaussian17x17 = 5,
		Kawase2Pass = 6,
		Kawase3Pass = 7,
		Kawase4Pass = 8
	}

	/// <summary>
	/// The numeric value is the divisor applied to _screenSize in OnPreRender. For example,
	/// Downsample4x4 turns 1920 into 480.
	/// </summary>
	public enum Downsample
	{
		Downsample2x2 = 2,
		Downsample4x4 = 4
	}

	[SerializeField, SettingsGroup]
	private BloomSettings _bloom = BloomSettings.defaultSettings;

	[SerializeField, SettingsGroup]
	private DofSettings _dof = DofSettings.defaultSettings;

	[SerializeField, SettingsGroup]
	private LUTSettings _lut = LUTSettings.defaultSettings;

	[SerializeField, SettingsGroup]
	private ColorCorrectionSettings _colorCorrection = ColorCorrectionSettings.defaultSettings;

	[SerializeField, SettingsGroup]
	private ColorGradingSettings _colorGrading = ColorGradingSettings.defaultSettings;

	/// <summary>
	/// Write-only. If the value equals the stored one, it does nothing. Otherwise it stores the
	/// value and recomputes the far depth-of-field range from it, or from the screen settings when
	/// it is null.
	/// </summary>
	public GameGUI.BlurSettings dofOverride
	{
		set
		{
			if (_dofOverride == value)
				return;
			_dofOverride = value;
			updateDof(_dofOverride);
		}
	}

	/// <summary>
	/// The settings are structs, so a getter returns a copy. Changing a field on that copy has no
	/// effect until the whole struct is assigned back.
	/// </summary>
	public BloomSettings bloom
	{
		get { return _bloom; }
		set { _bloom = value; }
	}

	public DofSettings dof
	{
		get { return _dof; }
		set { _dof = value; }
	}

	/// <summary>
	/// Assigning new LUT settings marks the grading LUT dirty so that it is rebaked with the new
	/// texture and contribution.
	/// </summary>
	public LUTSettings lut
	{
		get { return _lut; }
		set
		{
			_lut = value;
			SetDirty();
		}
	}

	public ColorCorrectionSettings colorCorrection
	{
		get { return _colorCorrection; }
		set { _colorCorrection = value; }
	}

	public ColorGradingSettings colorGrading
	{
		get { return _colorGrading; }
		set
		{
			_colorGrading = value;
			SetDirty();
		}
	}

	public WaterDropsSettings waterDrops
	{
		get { return _waterDrops; }
		set { _waterDrops = value; }
	}

	public bool isGammaColorSpace
	{
		get { return QualitySettings.activeColorSpace == ColorSpace.Gamma; }
	}

	/// <summary>
	/// The LUT edge length taken from the precision enum: 16 for Normal, 32 for High.
	/// </summary>
	public int lutSize
	{
		get { return (int) colorGrading.precision; }
	}

	/// <summary>
	/// Caches the shader property name pairs per sampler slot, so that string.Format runs only the
	/// first time a slot is used.
	/// </summary>
	private List<string[]> _inputSamplerCache = new List<string[]>();
	public Downsample     CurrentDownsample  = Downsample.Downsample4x4;

	Texture2D _identityLut;

	public bool validUserLutSize { get; private set; }

	/// <summary>
	/// Created lazily, and recreated whenever the precision changes, because the stored texture's
	/// height must equal lutSize.
	/// </summary>
	Texture2D identityLut
	{
		get
		{
			if (_identityLut == null || _identityLut.height != lutSize)
			{
				DestroyImmediate(_identityLut);
				_identityLut = GenerateIdentityLut(lutSize);
			}
			return _identityLut;
		}
	}

	Texture2D     _curveTexture;
	RenderTexture _internalLut;

	/// <summary>
	/// A 256x1 linear texture created on first use. GenCurveTexture fills it, and OnDisable
	/// destroys it.
	/// </summary>
	Texture2D curveTexture
	{
		get
		{
			if (_curveTexture == null)
			{
				_curveTexture = new Texture2D(256, 1, TextureFormat.ARGB32, false, true)
				{
					name = "Curve texture",
					wrapMode = TextureWrapMode.Clamp,
					filterMode = FilterMode.Bilinear,
					anisoLevel = 0,
					hideFlags = HideFlags.DontSave
				};
			}

			return _curveTexture;
		}
	}

	/// <summary>
	/// The render target for the baked grading LUT, lutSize squared wide and lutSize high, for
	/// example 256x16. It is rebuilt if it is missing, lost, or the wrong size.
	/// </summary>
	RenderTexture internalLutRt
	{
		get
		{
			if (_internalLut == null || !_internalLut.IsCreated() || _internalLut.height != lutSize)
			{
				DestroyImmediate(_internalLut);
				_internalLut = new RenderTexture(lutSize*lutSize, lutSize, 0, RenderTextureFormat.ARGB32)
				{
					name = "Internal LUT",
					filterMode = FilterMode.Bilinear,
					anisoLevel = 0,
					hideFlags = HideFlags.DontSave
				};
				_internalLut.Create();
			}
			return _internalLut;
		}
	}


	/// <summary>
	/// Copied onto the main camera's enabled flag at the end of every OnPreRender.
	/// </summary>
	public bool mainCameraEnabled = true;

	public Camera   MainCamera;
	public 	Shader ImageEffectsShader;
	public 	Shader BlurShader;
	public BlurFilter CurrentBlurFilter;

	[SerializeField, SettingsGroup]
	private WaterDropsSettings _waterDrops = WaterDropsSettings.defaultSettings;
	
	/// <summary>
	/// Runs on OnEnable and again after each SceneMapper.ScenesLoaded event. It either turns the
	/// effect off entirely or redirects the main camera into _mainCameraRT and applies the quality
	/// and per-screen settings.
	/// </summary>
	public void Initialize()
	{
		//get needed components
		var qualityManager      = TheGame.ioc.getClass<IQualityManager>(false);
		var imageFXSettingsLib  = TheGame.ioc.getClass<Game.ISimpleResourcesLibrary<GameGraphics.PostEffects.ImageEffectsSettings>>(false);
		var screenManager       = TheGame.ioc.getClass<IScreenManager>(false);
		var resourceManager     = TheGame.ioc.getClass<Platform.IResourceManager>(false);
		var logger              = TheGame.ioc.getClass<ILog>(false);

		//Check PostProcessSettings in GraphicsSettings
		if(qualityManager != null && 
			qualityManager.settings != null &&
			qualityManager.settings.CurrentSettings != null &&
			!qualityManager.settings.CurrentSettings.PostProcessEnabled)
		{
			// When post-processing is disabled in the quality settings, both this component and
			// its camera are switched off, and nothing else is set up.
			var fx = GetComponent<ImageEffects>();
			var cam = GetComponent<Camera>();
			fx.enabled = false;
			cam.enabled = false;
			return;
		}

		// Falls back first to Camera.main and then to CameraHelper. If no camera is found, setup
		// stops before any textures are made.
		if(MainCamera == null)
			MainCamera = Camera.main;


		if(MainCamera == null)
			MainCamera = CameraHelper.getMainCamera();

		if(MainCamera == null)
			return;

		// Native resolution is the default when no quality settings are available. The switch
		// below may shrink it, for example 1920x1080 becomes 960x540 at 2x2.
		_screenSize = new Vector2(Screen.width, Screen.height);

		int antiAliasingLevel = 1;

		if(qualityManager != null && qualityManager.settings != null &&
			qualityManager.settings.CurrentSettings != null)
		{

			switch(qualityManager.settings.CurrentSettings.GeneralDownsample)
			{				
				case GameGraphics.GraphicsSettings.GeneralDownsample.Native:
					_screenSize = new Vector2(Screen.width, Screen.height);
					break;
				
				case GameGraphics.GraphicsSettings.GeneralDownsample.Downsample2x2:
					_screenSize = new Vector2(Screen.width / 2, Screen.height / 2);
					break;
				
				case GameGraphics.GraphicsSettings.GeneralDownsample.Downsample4x4:
					_screenSize = new Vector2(Screen.width / 4, Screen.height / 4);
					break;
			}
			
			// Both enums are converted through int, so the downsample setting must carry the same
			// numeric values (2 and 4) as Downsample.
			CurrentDownsample = (Downsample)(int)qualityManager.settings.CurrentSettings.ImageEffectsDownsample;
			CurrentBlurFilter = qualityManager.settings.CurrentSettings.ImageEffectsBlurFilter;
			
			_bloom.enabled = qualityManager.settings.CurrentSettings.BloomEnabled;
			_dof.enabled = qualityManager.settings.CurrentSettings.DoFEnabled;
			_dof.middleBlur = qualityManager.settings.CurrentSettings.DoFENearMiddleBlurEnabled;

			antiAliasingLevel = (int)qualityManager.settings.CurrentSettings.GeneralAntiAliasing;
			// Dirty lens, grading and LUT can only stay on if both the quality settings and the
			// serialized settings allow them. Bloom and depth of field are simply taken from the
			// quality settings.
			_bloom.isDirtyLenseEnabled = qualityManager.settings.CurrentSettings.DirtyLenseEnabled && _bloom.isDirtyLenseEnabled;
			_colorGrading.enabled = _colorGrading.enabled && qualityManager.settings.CurrentSettings.ColorGradingEnabled;
			_lut.enabled = _lut.enabled && qualityManager.settings.CurrentSettings.ColorGradingEnabled;
		}

		// An existing texture is kept. A new size or anti-aliasing level therefore only takes
		// effect after OnDisable has destroyed the texture.
		if(_mainCameraRT == null)
		{
			_mainCameraRT = new RenderTexture((int)_screenSize.x, (int)_screenSize.y, 24, RenderTextureFormat.ARGB32);
			_mainCameraRT.antiAliasing = antiAliasingLevel;
			_mainCameraRT.name = "Main Camera RT";
			_mainCameraRT.autoGenerateMips = false;
			_mainCameraRT.filterMode = FilterMode.Bilinear;
			_mainCameraRT.hideFlags = HideFlags.DontSave;
			_mainCameraRT.Create();
		}
		MainCamera.targetTexture = _mainCameraRT;

		// This camera renders no geometry and clears nothing. Its only output is what OnPreRender
		// blits to the screen.
		_imageEffectsCamera = GetComponent<Camera>();
		_imageEffectsCamera.cullingMask = 0;
		_imageEffectsCamera.clearFlags = CameraClearFlags.Nothing;
		_imageEffectsCamera.useOcclusionCulling = false;
		_imageEffectsCamera.hdr = false;

		if(_material == null)
			_material = new Material(ImageEffectsShader);

		if(_materialBlur == null)
			_materialBlur = new Material(BlurShader);

		
		// Setting the previous filter to a value other than the current one makes the next Blur
		// call regenerate the Gaussian weights and keywords.
		_prevBlurFilter = (BlurFilter)((int)CurrentBlurFilter + 1);
		
		if(gameObject.activeSelf == false)
			gameObject.SetActive(true);
		
		// A missing current screen ends setup here. The camera and render texture remain set up,
		// but the per-screen settings are not applied.
		var screen = screenManager.currentScreen;
		if (screen == null)
			return;
		
		// For a logic scene A with environment B, the lookup id is "A-B". Without an environment
		// scene, it is just "A".
		var isForEnvironment = screen.environmentScene != null || screen.childEnvironmentScene != null;
		var format = isForEnvironment ? "{0}-{1}" : "{0}";
		var effectsScreenId = string.Format(format, screen.logicScene, (screen.environmentScene ?? screen.childEnvironmentScene));
		logger.LogFormat(LogTag, "Getting settings for {0}", effectsScreenId);
		
		imageFXSettingsLib.update();
		// If there is no entry for this screen, the "default" entry is used. If that is missing as
		// well, the bloom, LUT and far depth-of-field values keep their serialized settings.
		_imageEffectsSettings = imageFXSettingsLib.itemById(effectsScreenId) ?? imageFXSettingsLib.itemById("default");
		if (_imageEffectsSettings == null)
		{
			logger.LogError(LogTag, "Can't find settings for screen. Even no 'default' settings were found.");
			return;
		}
		// The values are edited on struct copies and then assigned back through the properties.
		// Assigning lut last also marks the grading LUT dirty.
		var bloomSettings = bloom;
		var lutSettings = lut;
		bloomSettings.tint = GUIUtils.hexToColor(_imageEffectsSettings.bloom.tint);
		bloomSettings.treshold = _imageEffectsSettings.bloom.treshold;
		bloomSettings.intensity = _imageEffectsSettings.bloom.intensity;
		lutSettings.texture = resourceManager.getResource<Texture2D>(_imageEffectsSettings.lut.texture);
		lutSettings.contribution = _imageEffectsSettings.lut.contribution;
		bloom = bloomSettings;
		updateDof(_dofOverride);
		lut = lutSettings;
		logger.Log(LogTag, "ImageEffects initialized.");
	}

	/// <summary>
	/// Changes only the far depth-of-field range. It uses the override's values when one is given
	/// and the screen settings otherwise. Before Initialize has found settings, the call does
	/// nothing.
	/// </summary>
	private void updateDof(GameGUI.BlurSettings overrides = null)
	{
		if (_imageEffectsSettings == null)
			return;

		var dofOverride = dof;
		if (overrides == null)
		{
			dofOverride.farStart = _imageEffectsSettings.dof.farStart;
			dofOverride.farEnd = _imageEffectsSettings.dof.farEnd;
			dofOverride.farMaxCoC = _imageEffectsSettings.dof.farMaxCoC;
		}
		else
		{
			dofOverride.farStart = overrides.farStart;
			dofOverride.farEnd = overrides.farEnd;
			dofOverride.farMaxCoC = overrides.farMaxCoC;
		}
		dof = dofOverride;
	}


	/// <summary>
	/// Subscribes before initializing, so that later scene loads re-run Initialize and scene or
	/// screen changes detach the camera's target.
	/// </summary>
	void OnEnable()
	{
		setSubscriptions(true);
		Initialize();
	}

	/// <summary>
	/// Unbinds the active target and the main camera's target texture before destroying the render
	/// texture, so the camera is not left pointing at a destroyed texture. Then it frees all
	/// generated materials and textures and unsubscribes.
	/// </summary>
	void OnDisable ()
	{
		RenderTexture.active = null;
		Graphics.SetRenderTarget(null);
		if (MainCamera != null)
			MainCamera.targetTexture = null;

		if(_material != null)
			DestroyImmediate(_material);

		if(_materialBlur != null)
			DestroyImmediate(_materialBlur);

		if(_mainCameraRT != null)
			DestroyImmediate(_mainCameraRT);

		if (_colorCorrectionRamp != null)
			DestroyImmediate(_colorCorrectionRamp);

		if (_curveTexture != null)
			DestroyImmediate(_curveTexture);

		if (_identityLut != null)
			DestroyImmediate(_identityLut);

		if (_internalLut != null)
			DestroyImmediate(_internalLut);

		setSubscriptions(false);

		if (_lineBatcher != null)
		{
			_lineBatcher.Dispose();
			_lineBatcher = null;
		}
		_imageEffectsSettings = null;
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// Runs the whole effect chain each frame before this camera renders. The order is
	/// depth-of-field prepass and blurs, bloom threshold and blur, then colour correction and LUT
	/// setup, then one final composite pass chosen by which effects are on, and finally water
	/// drops.
	/// </summary>
	void OnPreRender ()
	{
		// If the main camera was swapped, the render target moves from the old camera to the new
		// one.
		if (_prevMainCamera != MainCamera)
		{
			RefreshCamera();
		}

		if(MainCamera == null || _imageEffectsCamera == null)
			return;

		// One step above the main camera in depth, so this camera renders after the main camera
		// has filled _mainCameraRT.
		_imageEffectsCamera.depth = MainCamera.depth + 1;
		_imageEffectsCamera.fieldOfView = MainCamera.fieldOfView;

		// Clamps any changed depth-of-field bound before it is used. This keeps the divisors below
		// away from zero.
		_dof.Validate();

		// Two divisions: the general downsample was applied in Initialize and CurrentDownsample is
		// applied here. For example, 1920 at 2x2 and then 4x4 gives 240.
		int screenWidth = (int)(_screenSize.x / (int)CurrentDownsample);
		int screenHeight = (int)(_screenSize.y / (int)CurrentDownsample);

		// Near circle of confusion as a line (slope, intercept), with its maximum stored in z.
		Vector3 nearEq = LineEquation(new Vector2(_dof.nearStart, _dof.nearMaxCoC), new Vector2(_dof.nearEnd, 0f));
		nearEq.z = _dof.nearMaxCoC;

		// Far line through (farStart, 0) and (farEnd, farMaxCoC). With the defaults 0.01, 0.03 and
		// 1, the slope is 50 and the intercept is -0.5, giving 0 at 0.01 and 1 at 0.03.
		Vector3 farEq = LineEquation(new Vector2(_dof.farEnd, _dof.farMaxCoC), new Vector2(_dof.farStart, 0f));
		farEq.z = _dof.farMaxCoC;

		// The three bands' widths. With d0 = 0.33 and d1 = 0.66, the widths are 0.33, 0.33 and
		// 0.34.
		float d0 = _dof.d0;
		float d1 = _dof.d1 - _dof.d0;
		float d2 = 1f - _dof.d1;

		// Each component is a ramp computed as x times scale plus bias. With the example widths,
		// the first ramp falls from 1 at 0 to 0 at 0.33, the second falls from 1 at 0.33 to 0 at
		// 0.66, the third falls from 1 at 0.66 to 0 at 1, and the fourth rises from 0 at 0.66 to 1
		// at 1.
		Vector4 dofLerpScale = new Vector4(-1 / d0, -1f / d1, -1f / d2, 1f / d2);
		Vector4 dofLerpBias = new Vector4(1f, (1f - d2) / d1, 1f / d2, (d2 - 1f) / d2);

		_material.SetVector(ShaderCachedProperties._DofLerpScale, dofLerpScale);
		_material.SetVector(ShaderCachedProperties._DofLerpBias, dofLerpBias);

		RenderTexture dofPrepassRT = null;
		RenderTexture blurLongRT = null;
		RenderTexture blurShortRT = null;
		RenderTexture dofShortRT = null;
		RenderTexture dofMiddleBlurRT = null;

		// Every temporary taken in this method is added to _tempRT right away, so that ClearTempRT
		// frees it after the composite.
		if (_dof.enabled)
		{
			dofPrepassRT = RenderTexture.GetTemporary(screenWidth, screenHeight, 0, RenderTextureFormat.ARGB32);
			_tempRT.Add(dofPrepassRT);

			_material.SetVector(ShaderCachedProperties._DofEqWorld, nearEq);
			// The prepass is given a vertical step of a quarter of one row of the full-size main
			// texture.
			_material.SetVector(ShaderCachedProperties._DofRowDelta, new Vector2(0f, 1f/4f/_mainCameraRT.height));

			SetInputSampler(_mainCameraRT, 0);
			dofPrepassRT.DiscardContents();
			// Pass 2 writes the downsampled depth-of-field prepass. It reads slot 0, which was set
			// just before.
			Graphics.Blit(_mainCameraRT, dofPrepassRT, _material, 2);

			blurLongRT = RenderTexture.GetTemporary(dofPrepassRT.width, dofPrepassRT.height, 0, dofPrepassRT.format);
			_tempRT.Add(blurLongRT);

			blurShortRT = RenderTexture.GetTemporary(dofPrepassRT.width, dofPrepassRT.height, 0, dofPrepassRT.format);
			_tempRT.Add(blurShortRT);

			blurLongRT.DiscardContents();
			blurShortRT.DiscardContents();
			// blurLongRT serves only as scratch space here. The blurred prepass ends up in
			// blurShortRT.
			Blur(dofPrepassRT, blurLongRT, blurShortRT);

			// Pass 3 merges the sharp prepass (slot 0) with its blur (slot 1) into blurLongRT,
			// overwriting the scratch contents.
			if (_dof.near || _dof.middleBlur)
			{
				blurLongRT.DiscardContents();

				SetInputSampler(dofPrepassRT, 0);
				SetInputSampler(blurShortRT, 1);
				Graphics.Blit(null, blurLongRT, _material, 3);
			}

			// Middle blur adds a pass 4 copy of blurLongRT. The keyword is switched only on
			// change, so the material's variant follows the setting.
			if (_dof.middleBlur)
			{
				if (!_material.IsKeywordEnabled("DOF_MIDDLE_BLUR"))
				{
					_material.EnableKeyword("DOF_MIDDLE_BLUR");
				}
				dofMiddleBlurRT = RenderTexture.GetTemporary(blurLongRT.width, blurLongRT.height, 0, blurLongRT.format);
				_tempRT.Add(dofMiddleBlurRT);

				SetInputSampler(blurLongRT, 0);
				dofMiddleBlurRT.DiscardContents();
				Graphics.Blit(blurLongRT, dofMiddleBlurRT, _material, 4);

			}
			else
			{
				if(_material.IsKeywordEnabled("DOF_MIDDLE_BLUR"))
				{
					_material.DisableKeyword("DOF_MIDDLE_BLUR");
				}
			}

			// DOF_FAR_ONLY is enabled exactly when near blur is off.
			if (!_dof.near)
			{
				if(!_material.IsKeywordEnabled("DOF_FAR_ONLY"))
				{
					_material.EnableKeyword("DOF_FAR_ONLY");
				}
			}
			else
			{
				if(_material.IsKeywordEnabled("DOF_FAR_ONLY"))
				{
					_material.DisableKeyword("DOF_FAR_ONLY");
				}
			}

			_material.SetVector(ShaderCachedProperties._DofEqFar, farEq);
		}

		// When depth of field ran, bloom reuses its blurred prepass in blurShortRT as input.
		// Otherwise a plain downsampled copy of the main texture is made for it.
		if (bloom.enabled)
		{
			if (!_dof.enabled)
			{
				blurShortRT = RenderTexture.GetTemporary(screenWidth, screenHeight, 0, RenderTextureFormat.ARGB32);
				_tempRT.Add(blurShortRT);

				blurShortRT.DiscardContents();
				SetInputSampler(_mainCameraRT, 0);
				Graphics.Blit(_mainCameraRT, blurShortRT);
			}

			dofShortRT = RenderTexture.GetTemporary(screenWidth, screenHeight, 0, RenderTextureFormat.ARGB32);
			_tempRT.Add(dofShortRT);

			var blurBloomRT = RenderTexture.GetTemporary(dofShortRT.width, dofShortRT.height, 0, dofShortRT.format);
			_tempRT.Add(blurBloomRT);

			_material.SetFloat(ShaderCachedProperties._BloomTreshold, bloom.treshold);
			_material.SetFloat(ShaderCachedProperties._BloomIntensity, bloom.intensity);
			_material.SetColor(ShaderCachedProperties._BloomTint, bloom.tint);

			dofShortRT.DiscardContents();

			SetInputSampler(blurShortRT, 0);
			// Pass 0 applies the threshold, intensity and tint, writing the bright parts into
			// dofShortRT.
			Graphics.Blit(blurShortRT, dofShortRT, _material, 0);

			blurBloomRT.DiscardContents();
			// Passes dofShortRT as both source and destination, with blurBloomRT as scratch, so
			// the blurred bloom ends up back in dofShortRT.
			Blur(dofShortRT, blurBloomRT, dofShortRT);

			// The dirty-lens texture is loaded once and then kept for later frames.
			if (bloom.isDirtyLenseEnabled)
			{
				if(_dirtyLense == null)
					LoadDirtyLenseTexture();
				_material.EnableKeyword("DIRTY_LENSE");
				_material.SetFloat(ShaderCachedProperties._DirtyLensIntensity, bloom.dirtyLensIntensity);
			}
			else
			{
				_material.DisableKeyword("DIRTY_LENSE");
			}
		}

		// Colour correction only binds the ramp built by UpdateColorCorrectionRamp and sets the
		// saturation. It has no pass of its own and takes effect in whichever composite pass runs.
		if (_colorCorrection.enabled)
		{
			_material.SetTexture(ShaderCachedProperties._ccRamp, _colorCorrectionRamp);
			_material.SetFloat(ShaderCachedProperties._Saturation, _colorCorrection.saturation);

			if (!_material.IsKeywordEnabled("COLOR_CORRECTION"))
				_material.EnableKeyword("COLOR_CORRECTION");
		}
		else if (_material.IsKeywordEnabled("COLOR_CORRECTION"))
		{
			_material.DisableKeyword("COLOR_CORRECTION");
		}

		// Checked every frame, so switching the project colour space takes effect without
		// reinitializing.
		if (isGammaColorSpace)
		{
			_material.EnableKeyword("GAMMA_COLORSPACE");
		}
		else
		{
			_material.DisableKeyword("GAMMA_COLORSPACE");
		}

		// Both keywords are cleared each frame and turned back on below only if LUT or grading is
		// active this frame.
		_material.DisableKeyword("COLOR_GRADING");
		_material.DisableKeyword("ENABLE_DITHERING");

		Texture lutTexture = null;
		var contribution = 1f;
		
		// A user LUT whose height is not the square root of its width is replaced by the identity
		// LUT, and validUserLutSize records the failure.
		if (lut.enabled)
		{
			// Use a custom lut or fallback silently to the identity one
			var tempLut = lut.texture;
			
			if (lut.texture == null || !CheckUserLut())
				tempLut = identityLut;

			lutTexture = tempLut;
			contribution = lut.contribution;

			_material.EnableKeyword("COLOR_GRADING");
		}
		
		// When grading is on, the user LUT is first baked into the internal LUT together with
		// white balance, wheels, mixer and curves. The composite then samples only the internal
		// LUT.
		if (colorGrading.enabled)
		{
			// The bake runs only when settings changed or the render texture was lost. Otherwise
			// the LUT baked earlier is reused.
			if (_dirty || _internalLut == null || !_internalLut.IsCreated())
			{
				// Store the agregated lut in a dedicated texture
				if (lutTexture == null)
				{
					// The params hold the texel size, lutSize minus one and the blend weight. With
					// no user LUT, the identity is fed in at weight 1.
					_material.SetVector(ShaderCachedProperties._UserLutParams, new Vector4(1f / identityLut.width, 1f / identityLut.height, identityLut.height - 1f, 1f));
					_material.SetTexture(ShaderCachedProperties._UserLutTex, identityLut);
				}
				else
				{
					_material.SetVector(ShaderCachedProperties._UserLutParams, new Vector4(1f / lutTexture.width, 1f / lutTexture.height, lutTexture.height - 1f, lut.contribution));
					_material.SetTexture(ShaderCachedProperties._UserLutTex, lutTexture);
				}

				Color lift, gamma, gain;
				GenerateLiftGammaGain(out lift, out gamma, out gain);
				GenCurveTexture();

				_material.SetVector(ShaderCachedProperties._WhiteBalance, GetWhiteBalance());
				_material.SetVector(ShaderCachedProperties._Lift, lift);
				_material.SetVector(ShaderCachedProperties._Gamma, gamma);
				_material.SetVector(ShaderCachedProperties._Gain, gain);
				_material.SetVector(ShaderCachedProperties._ContrastGainGamma, new Vector3(colorGrading.basics.contrast, colorGrading.basics.gain, 1f / colorGrading.basics.gamma));
				_material.SetFloat(ShaderCachedProperties._Vibrance, colorGrading.basics.vibrance);

				_material.SetVector(ShaderCachedProperties._HSV, new Vector4(colorGrading.basics.hue, colorGrading.basics.saturation, colorGrading.basics.value));
				_material.SetVector(ShaderCachedProperties._ChannelMixerRed, colorGrading.channelMixer.channels[0]);
				_material.SetVector(ShaderCachedProperties._ChannelMixerGreen, colorGrading.channelMixer.channels[1]);
				_material.SetVector(ShaderCachedProperties._ChannelMixerBlue, colorGrading.channelMixer.channels[2]);
				_material.SetTexture(ShaderCachedProperties._CurveTex, curveTexture);

				internalLutRt.MarkRestoreExpected();
				// Pass 8 bakes the graded identity LUT into internalLutRt.
				Graphics.Blit(identityLut, internalLutRt, _material, 8);

				_dirty = false;
			}
			// And apply it to the final render
			lutTexture = internalLutRt;
			// The user LUT's contribution has already been baked in through _UserLutParams.w, so
			// the final lookup uses full weight.
			contribution = 1f;

			_material.EnableKeyword("COLOR_GRADING");

			if (colorGrading.useDithering)
				_material.EnableKeyword("ENABLE_DITHERING");
		}

		// For a 256x16 LUT, the params are (1/256, 1/16, 15, contribution).
		if (lutTexture != null)
		{
			_material.SetTexture(ShaderCachedProperties._LutTex, lutTexture);
			_material.SetVector(ShaderCachedProperties._LutParams, new Vector4(1f/lutTexture.width, 1f/lutTexture.height, lutTexture.height - 1f, contribution));
		}


		int pass = 1;

		// Slot 0 is always the full-resolution main image. The other slots depend on the pass:
		// with depth of field, slot 1 is the blurred prepass, slot 2 is the far or middle blur,
		// and slots 3 and 4 are bloom and dirty lens. With bloom only, these move to slots 1 and
		// 2.
		SetInputSampler(_mainCameraRT, 0);

		if (_dof.enabled)
		{
			SetInputSampler(blurShortRT, 1);
			if (_dof.middleBlur)
			{
				SetInputSampler(dofMiddleBlurRT, 2);
			}
			else
			{
				SetInputSampler(blurLongRT, 2);
			}

			if (bloom.enabled)
			{
				SetInputSampler(dofShortRT, 3);
				SetInputSampler(_dirtyLense, 4);

				pass = 6;
				// A null destination writes to this camera's target, usually the screen.
				Graphics.Blit(_mainCameraRT, null, _material, 6);
			}
			else
			{
				pass = 5;
				Graphics.Blit(_mainCameraRT, null, _material, 5);
			}
		}
		else if (bloom.enabled)
		{
			SetInputSampler(dofShortRT, 1);
			SetInputSampler(_dirtyLense, 2);

			pass = 1;
			Graphics.Blit(_mainCameraRT, null, _material, 1);
		}
		else if (colorGrading.enabled || lut.enabled)
		{
			pass = 9;
			Graphics.Blit(_mainCameraRT, null, _material, 9);
		}
		else
		{
			// With no effect enabled, the main image is copied unchanged.
			Graphics.Blit(_mainCameraRT, null);
		}

		// Water drops are drawn after the composite, so they sit on top of the graded image.
		RenderWaterDrops();

		// Temporaries are released only after the water drops are drawn, although the drops read
		// only _mainCameraRT.
		ClearTempRT();
		MainCamera.enabled = mainCameraEnabled;

	}

	/// <summary>
	/// Any inspector edit rebakes the grading LUT, rebuilds the colour-correction ramp and clamps
	/// the depth-of-field bounds.
	/// </summary>
	void OnValidate()
	{
		SetDirty();
		UpdateColorCorrectionRamp();
		_dof.Validate();
	}

	/// <summary>
	/// Keeps this camera at the main camera's position and rotation, for the water drops, which are
	/// drawn at the camera's pose.
	/// </summary>
	void Update()
	{
		if (MainCamera != null)
		{
			transform.position = MainCamera.transform.position;
			transform.rotation = MainCamera.transform.rotation;
		}
	}

	/// <summary>
	/// Per-drop state lives in _waterDropsList, and every drop's line is merged into one mesh by
	/// _lineBatcher.
	/// </summary>
	private LineBatcher _lineBatcher;
	private List<WaterDrop> _waterDropsList;
	private float _waterDropsSpawnTimer;
	private Texture _dirtyLense;

	
	/// <summary>
	/// Only runs in play mode with a material assigned. Each frame it may spawn one drop, moves and
	/// ages the existing drops, batches their lines, and draws the batch over the final image with
	/// _mainCameraRT as the refraction texture.
	/// </summary>
	private void RenderWaterDrops ()
	{
		if(!_waterDrops.enabled || _waterDrops.material == null || !Application.isPlaying)
			return;

		if(_lineBatcher == null)
			_lineBatcher = new LineBatcher();
		
		if(_waterDropsList == null)
			_waterDropsList = new List<WaterDrop>();

		// A new drop is spawned only when the countdown has run out and fewer than maxCount drops
		// exist, so at most one drop is added per frame.
		_waterDropsSpawnTimer -= Time.deltaTime;
		if(_waterDropsSpawnTimer <= 0.0f && _waterDropsList.Count < _waterDrops.maxCount)
		{
			//Spawn drop
			var l = new LineData();
			l.IsCameraOriented = false;
			l.Material = _waterDrops.material;
			l.Up = new Vector3(0.0f, 0.0f, -1.0f);

			var wd = new WaterDrop();
			wd.Line = l;
			wd.LifetimeColor = _waterDrops.lifetimeColor;
			wd.Lifetime = _waterDrops.lifetime;
			wd.StartWidth = _waterDrops.startWidth;
			wd.EndWidth = _waterDrops.endWidth;
			wd.SectionLength = _waterDrops.sectionLength;
			wd.PointLifetime = _waterDrops.sectionLifetime;
			// The start point is random within -1 to 1 on x and y, at the near clip plane's depth,
			// in the camera's local space.
			wd.Position = new Vector3(
			    UnityEngine.Random.Range(-1.0f, 1.0f),
			    UnityEngine.Random.Range(-1.0f, 1.0f),
			    MainCamera.nearClipPlane );

			_waterDrops.speed = Mathf.Clamp(_waterDrops.speed, 0.0f, _waterDrops.speed);
			// The speed is random between half and the full configured speed. For example, 0.4
			// gives 0.2 to 0.4 units per second.
			wd.Speed = UnityEngine.Random.Range(_waterDrops.speed * 0.5f, _waterDrops.speed);
			
			_waterDrops.rotationFreq = Mathf.Clamp(_waterDrops.rotationFreq, 0.0f, _waterDrops.rotationFreq);
			// The time until the first change of direction is the reciprocal of the frequency, for
			// example 1 second at 1 Hz.
			float rfReverse = 1.0f / _waterDrops.rotationFreq;
			wd.RotationTimer = rfReverse;
			wd.RotationAmp = _waterDrops.rotationAmp;
			
			wd.PreWarmLength = _waterDrops.preWarmLength * UnityEngine.Random.Range(0.5f, 1.0f);
			
			wd.Rotation = wd.RotationAmp * UnityEngine.Random.Range(-1.0f, 1.0f);
			
			// The initial direction is straight down, turned about z by a random angle within plus
			// or minus rotationAmp degrees.
			var forward = Quaternion.Euler( 0.0f, 0.0f, wd.Rotation ) * Vector3.down;
			wd.Forward = forward;
			
			wd.Start();
			
			_waterDropsList.Add(wd);

			_waterDrops.spawnFreq = Mathf.Clamp(_waterDrops.spawnFreq, 0.0f, _waterDrops.spawnFreq);
			float sfReverse = 1.0f / _waterDrops.spawnFreq;
			// The next spawn waits a random time between half and the full period. At spawnFreq 1,
			// that is 0.5 to 1 second.
			_waterDropsSpawnTimer = UnityEngine.Random.Range( sfReverse * 0.5f, sfReverse );
		}

		//update drops
		for(var i = 0; i < _waterDropsList.Count; i++)
		{
			var wd = _waterDropsList[i];
			
			wd.Timer += Time.deltaTime;

			// An expired or out-of-bounds drop stops moving but stays in the list until its line
			// has fewer than three points. Stepping i back keeps the loop from skipping the next
			// drop after RemoveAt.
			if(wd.Timer > wd.Lifetime || !CheckWaterDropBounds(wd))
			{
				if(wd.Line.Points.Count < 3)
				{
					_waterDropsList.RemoveAt(i);
					i--;
				}
			}
			else
			{
				wd.RotationTimer -= Time.deltaTime;
				
				if(wd.RotationTimer < 0.0f)
				{
					float rfReverse = 1.0f / _waterDrops.rotationFreq;
					wd.RotationTimer = rfReverse * UnityEngine.Random.Range(0.5f, 1.0f);
					wd.Rotation = wd.RotationAmp * UnityEngine.Random.Range(-1.0f, 1.0f);
				}
				
				// The drop moves along its current heading at its own speed, scaled by frame time.
				var forward = Quaternion.Euler( 0.0f, 0.0f, wd.Rotation ) * Vector3.down;
				wd.Position += forward * wd.Speed * Time.deltaTime;
			}

			wd.Update();
			wd.Line.Update();
			// Every drop still in the list, moving or not, has its line re-added to the batch each
			// frame.
			_lineBatcher.AddLine(wd.Line);
		}

		_lineBatcher.Update();

		//render drops
		_waterDrops.material.SetTexture(ShaderCachedProperties._RefractionTex, _mainCameraRT);
		_waterDrops.material.SetPass(0);
		Graphics.DrawMeshNow(_lineBatcher.Mesh, MainCamera.transform.position, MainCamera.transform.rotation);
	}
	
	/// <summary>
	/// A drop is out only when it passes the left, right or bottom edge of the -1 to 1 square.
	/// There is no check against the top.
	/// </summary>
	private bool CheckWaterDropBounds ( WaterDrop wd )
	{
		if(wd.Position.x < -1.0f)
			return false;

		if(wd.Position.x > 1.0f)
			return false;

		if(wd.Position.y < -1.0f)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Releases every texture taken this frame and clears the list, so the same textures are never
	/// released twice.
	/// </summary>
	void ClearTempRT ()
	{
		for (var i = 0; i < _tempRT.Count; i++)
			RenderTexture.ReleaseTemporary(_tempRT[i]);

		_tempRT.Clear();
	}

	/// <summary>
	/// Grows the name cache up to the requested slot. It then sets the global texture and, when a
	/// texture is given, its size vector. For 1920x1080 that vector is (1920, 1080, 1/1920,
	/// 1/1080). A null texture leaves the previous size vector in place.
	/// </summary>
	void SetInputSampler ( Texture rt, int index )
	{
		for (var i = _inputSamplerCache.Count; i <= index; i++)
		{
			_inputSamplerCache.Insert(i, new[]
			{
				string.Format("_InputSampler{0}", i),
				string.Format("_InputSampler{0}Size", i)
			});
		}

		Shader.SetGlobalTexture(_inputSamplerCache[index][0], rt);
		if(rt != null)
			Shader.SetGlobalVector(_inputSamplerCache[index][1], new Vector4(rt.width, rt.height, 1f/rt.width, 1f/rt.height));
	}

	/// <summary>
	/// Clears the old camera's target only if it still points at our render texture, so a target
	/// that something else assigned is left alone.
	/// </summary>
	void RefreshCamera ()
	{
		if (_prevMainCamera != null && _prevMainCamera.targetTexture == _mainCameraRT)
			_prevMainCamera.targetTexture = null;
		if (MainCamera != null)
			MainCamera.targetTexture = _mainCameraRT;
		_prevMainCamera = MainCamera;
	}

	/// <summary>
	/// Vector2.Angle is unsigned (0 to 180 degrees), so the slope is the tangent of that angle. The
	/// intercept makes the line pass through p1. The result's z is zero and callers fill it.
	/// </summary>
	Vector3 LineEquation ( Vector2 p1, Vector2 p2 )
	{
		float a = Vector2.Angle(new Vector2( 1f, 0f ), p1 - p2);
		float m = Mathf.Tan(a*Mathf.Deg2Rad);
		float c = p1.y - p1.x*m;

		return new Vector3(m, c);
	}


	/// <summary>
	/// The Gaussian filters run a separable horizontal then vertical pass through temp. The Kawase
	/// filters run two to four offset passes that alternate between temp and dest. The result
	/// always ends in dest.
	/// </summary>
	void Blur ( RenderTexture source, RenderTexture temp, RenderTexture dest )
	{
		UpdateBlurParams();
		var pixelSize = new Vector2(1f / source.width, 1f / source.height);

		switch (CurrentBlurFilter)
		{
			case BlurFilter.Gaussian7x7:
			case BlurFilter.Gaussian9x9:
			case BlurFilter.Gaussian11x11:
			case BlurFilter.Gaussian13x13:
			case BlurFilter.Gaussian15x15:
			case BlurFilter.Gaussian17x17:
			{
				// On Metal, the pass index is the filter's enum value. On other devices, pass 7 is
				// used for every Gaussian size, with the keywords chosen in UpdateBlurParams.
				if (SystemInfo.graphicsDeviceType == GraphicsDeviceType.Metal)
				{
					Shader.SetGlobalVector(ShaderCachedProperties._PixelOffset, new Vector2(pixelSize.x, 0f));
					Graphics.Blit(source, temp, _materialBlur, (int) CurrentBlurFilter);

					Shader.SetGlobalVector(ShaderCachedProperties._PixelOffset, new Vector2(0f, pixelSize.y));
					Graphics.Blit(temp, dest, _materialBlur, (int) CurrentBlurFilter);
				}
				else
				{
					Shader.SetGlobalVector(ShaderCachedProperties._PixelOffset, new Vector2(pixelSize.x, 0f));
					Graphics.Blit(source, temp, _materialBlur, 7);

					Shader.SetGlobalVector(ShaderCachedProperties._PixelOffset, new Vector2(0f, pixelSize.y));
					Graphics.Blit(temp, dest, _materialBlur, 7);
				}
				break;
			}

			// Two passes with iteration offsets 0 and 0.5, each sampling at half-pixel offsets of
			// the source size.
			case BlurFilter.Kawase2Pass:
			{
				Shader.SetGlobalVector(ShaderCachedProperties._HalfPixelSize, new Vector2(pixelSize.x/2f, pixelSize.y/2f));

				Shader.SetGlobalFloat(ShaderCachedProperties._KawaseFilterIteration, 0f);
				Graphics.Blit(source, temp, _materialBlur, 6);

				Shader.SetGlobalFloat(ShaderCachedProperties._KawaseFilterIteration, 0.5f);
				Graphics.Blit(temp, dest, _materialBlur, 6);

				break;
			}

			// Three passes leave the result in temp, so a plain blit copies it back into dest at
			// the end.
			case BlurFilter.Kawase3Pass:
			{
				Shader.SetGlobalVector(ShaderCachedProperties._HalfPixelSize, new Vector2(pixelSize.x/2f, pixelSize.y/2f));

				Shader.SetGlobalFloat(ShaderCachedProperties._KawaseFilterIteration, 0f);
				Graphics.Blit(source, temp, _materialBlur, 6);

				Shader.SetGlobalFloat(ShaderCachedProperties._KawaseFilterIteration, 0.5f);
				Graphics.Blit(temp, dest, _materialBlur, 6);


				Shader.SetGlobalFloat(ShaderCachedProperties._KawaseFilterIteration, 0.5f);
				temp.DiscardContents();
				Graphics.Blit(dest, temp, _materialBlur, 6);

				dest.DiscardContents();
				// Plain copy back into dest, with no shader pass.
				Graphics.Blit(temp, dest);

				break;
			}

			case BlurFilter.Kawase4Pass:
			{
				Shader.SetGlobalVector(ShaderCachedProperties._HalfPixelSize, new Vector2(pixelSize.x/2f, pixelSize.y/2f));

				Shader.SetGlobalFloat(ShaderCachedProperties._KawaseFilterIteration, 0f);
				temp.DiscardContents();
				Graphics.Blit(source, temp, _materialBlur, 6);

				Shader.SetGlobalFloat(ShaderCachedProperties._KawaseFilterIteration, 0.5f);
				dest.DiscardContents();
				Graphics.Blit(temp, dest, _materialBlur, 6);


				Shader.SetGlobalFloat(ShaderCachedProperties._KawaseFilterIteration, 0.5f);
				temp.DiscardContents();
				Graphics.Blit(dest, temp, _materialBlur, 6);


				Shader.SetGlobalFloat(ShaderCachedProperties._KawaseFilterIteration, 0.5f);
				dest.DiscardContents();
				Graphics.Blit(temp, dest, _materialBlur, 6);

				break;
			}
		}
	}

	/// <summary>
	/// Runs only when the filter changed. It enables exactly one of the G2x2, G3x3 or G4x4 keywords
	/// and uploads matching weights. Kernels of 7 and 9 give 2 weight pairs, 11 and 13 give 3, and
	/// 15 and 17 give 4, matching the keyword number.
	/// </summary>
	void UpdateBlurParams ()
	{
		if(_prevBlurFilter != CurrentBlurFilter)
		{
			switch (CurrentBlurFilter)
			{
				case BlurFilter.Gaussian7x7:
				{
					Shader.EnableKeyword("G2x2");
					Shader.DisableKeyword("G3x3");
					Shader.DisableKeyword("G4x4");
					GenerateGaussianFilter(7);
					break;
				}
				
				case BlurFilter.Gaussian9x9:
				{
					Shader.EnableKeyword("G2x2");
					Shader.DisableKeyword("G3x3");
					Shader.DisableKeyword("G4x4");
					GenerateGaussianFilter(9);
					break;
				}
				
				case BlurFilter.Gaussian11x11:
				{
					Shader.DisableKeyword("G2x2");
					Shader.EnableKeyword("G3x3");
					Shader.DisableKeyword("G4x4");
					GenerateGaussianFilter(11);
					break;
				}
				
				case BlurFilter.Gaussian13x13:
				{
					Shader.DisableKeyword("G2x2");
					Shader.EnableKeyword("G3x3");
					Shader.DisableKeyword("G4x4");
					GenerateGaussianFilter(13);
					break;
				}
				
				case BlurFilter.Gaussian15x15:
				{
					Shader.DisableKeyword("G2x2");
					Shader.DisableKeyword("G3x3");
					Shader.EnableKeyword("G4x4");
					GenerateGaussianFilter(15);
					break;
				}

				case BlurFilter.Gaussian17x17:
				{
					Shader.DisableKeyword("G2x2");
					Shader.DisableKeyword("G3x3");
					Shader.EnableKeyword("G4x4");
					GenerateGaussianFilter(17);

					break;
				}
			}

			_prevBlurFilter = CurrentBlurFilter;
		}
	}


	/// <summary>
	/// Rebuilds a 256x4 ramp with the red, green and blue curves in rows 0 to 2, each stored as
	/// grey. If any curve is null, the method stops early and leaves the new texture's pixels
	/// unwritten.
	/// </summary>
	public void UpdateColorCorrectionRamp()
	{
		if (_colorCorrectionRamp != null)
			DestroyImmediate(_colorCorrectionRamp);

		_colorCorrectionRamp = new Texture2D(256, 4, TextureFormat.ARGB32, false, true);
		_colorCorrectionRamp.hideFlags = HideFlags.DontSave;
		_colorCorrectionRamp.wrapMode = TextureWrapMode.Clamp;

		if(_colorCorrection.curves.red == null)
			return;

		if(_colorCorrection.curves.green == null)
			return;

		if(_colorCorrection.curves.blue == null)
			return;

		// Steps i by 1/255 and writes column floor(i*255), so each column from 0 to 255 holds the
		// clamped curve value at that position.
		for ( float i = 0f; i <= 1f; i += 1f/255f )
		{
			float rCh = Mathf.Clamp(_colorCorrection.curves.red.Evaluate(i), 0f, 1f);
			float gCh = Mathf.Clamp(_colorCorrection.curves.green.Evaluate(i), 0f, 1f);
			float bCh = Mathf.Clamp(_colorCorrection.curves.blue.Evaluate(i), 0f, 1f);

			_colorCorrectionRamp.SetPixel((int)Mathf.Floor(i*255f), 0, new Color(rCh, rCh, rCh));
			_colorCorrectionRamp.SetPixel((int)Mathf.Floor(i*255f), 1, new Color(gCh, gCh, gCh));
			_colorCorrectionRamp.SetPixel((int)Mathf.Floor(i*255f), 2, new Color(bCh, bCh, bCh));
		}

		_colorCorrectionRamp.Apply();
	}

	/// <summary>
	/// Evaluates the shown formula at each tap, with the centre at kernelSize/2, then divides every
	/// tap by the sum so that the weights add up to 1.
	/// </summary>
	List<double> GenerateSeparableGaussKernel ( double sigma, int kernelSize )
	{
		int kernelHalfSize = kernelSize/2;
		var kernel = new double[kernelSize];

		double center = (double)kernelHalfSize;
		double sum = 0;
		for (int i = 0; i < kernelSize; i++)
		{
			kernel[i] =(float) Math.Sqrt(Math.Exp(-0.5 *
				(Math.Pow((i - center)/sigma, 2.0) + Math.Pow(center/sigma, 2.0)))/(2 * Math.PI * sigma * sigma));
			sum += kernel[i];
		}

		for (int i = 0; i < kernelSize; i++)
			kernel[i] /= (float)sum;

		return kernel.ToList();
	}

	/// <summary>
	/// Searches for a sigma at which the outermost tap weight just exceeds 0.02 divided by
	/// kernelSize, about 0.00286 for 7 taps. Sigma rises by a step, and whenever the edge passes
	/// the limit, it steps back and the step shrinks from 1 to 0.1 to 0.01. The first pass at a
	/// step of 0.01 is returned. If sigma goes above 1000, the result is an empty list.
	/// </summary>
	public List<float> GetAppropriateSeparableGauss ( int kernelSize )
	{
		double fitPrecision = 0.02f/kernelSize;
		double sigmaSpeed = 1.0;
		double sigma = 1.0;

		while (true)
		{
			var kernel = GenerateSeparableGaussKernel(sigma, kernelSize);
			if (kernel[0] > fitPrecision)
			{
				if (sigmaSpeed > 0.02)
				{
					sigma -= sigmaSpeed;
					sigmaSpeed *= 0.1;
					sigma += sigmaSpeed;
					continue;
				}
				else
				{
					var kl = new List<float>();
					for (int i = 0; i < kernelSize; i++)
					{
						kl.Add((float)kernel[i]);
					}

					return kl;
				}
			}

			sigma += sigmaSpeed;
			if (sigma > 1000)
				break;
		}

		return new List<float>();

	}

	/// <summary>
	/// Turns the Gaussian kernel into linearly interpolated sample pairs. Two neighbouring taps
	/// become one fetch, weighted by their sum and placed at their weighted position. The results
	/// go into the global _gWeight and _gOffset arrays.
	/// </summary>
	private void GenerateGaussianFilter ( int kernelSize )
	{
		var rawWeights = GetAppropriateSeparableGauss(kernelSize);

		var weights = new List<float>();
		// Walks from the centre tap out to one edge, halving the centre. For 7 taps, the list is
		// [c/2, t2, t1, t0].
		for (int i = kernelSize/2; i >= 0; i--)
		{
			if (i == kernelSize/2)
				weights.Add(rawWeights[i]*0.5f);
			else
				weights.Add(rawWeights[i]);
		}

		// For 7 taps, w = [c/2 + t2, t1 + t0] and offsets = [t2/w0, 2 + t0/w1]. With an odd count,
		// as for 9 taps, the last entry is left unpaired and is not uploaded.
		int numberOfCouples = weights.Count/2;
		var w = new List<float>();
		for (int i = 0; i < numberOfCouples; i++)
		{
			var weight = weights[i*2] + weights[i*2 + 1];
			w.Add(weight);
		}

		var offsets = new List<float>();
		for (int i = 0; i < numberOfCouples; i++)
		{
			offsets.Add(i*2 + weights[i*2 + 1]/w[i]);
		}

		for (int i = 0; i < w.Count; i++)
			Shader.SetGlobalFloat(ShaderCachedProperties._gWeight[i], w[i]);
		for (int i = 0; i < offsets.Count; i++)
			Shader.SetGlobalFloat(ShaderCachedProperties._gOffset[i], offsets[i]);
	}

	/// <summary>
	/// Picks one of the configured paths at random. If there are no paths, _dirtyLense stays null.
	/// </summary>
	private void LoadDirtyLenseTexture()
	{
		if(bloom.dirtyLenseTexturePaths != null && bloom.dirtyLenseTexturePaths.Length > 0)
			_dirtyLense = Resources.Load(bloom.dirtyLenseTexturePaths[UnityEngine.Random.Range(0, bloom.dirtyLenseTexturePaths.Length)]) as Texture;
	}

	#region Subscriptions

	bool _subscribed;

	/// <summary>
	/// Idempotent. Nothing changes if the state already matches. Each service that is not
	/// registered is simply skipped.
	/// </summary>
	private void setSubscriptions( bool toSubscribed )
	{
		if (_subscribed == toSubscribed)
			return;

		var app = TheGame.ioc.getClass<IApplicationBehaviour>(false);
		if (app != null)
		{
			if ( toSubscribed )
				app.onQuit += ReleaseTargetTexture;
			else
				app.onQuit -= ReleaseTargetTexture;
		}

		var eventDispatcher = TheGame.ioc.getClass<IEventDispatcher>(false);
		if (eventDispatcher != null)
		{
			if ( toSubscribed )
			{
				eventDispatcher.addEventListener( "SceneMapper.ScenesLoaded", Initialize );
				eventDispatcher.addEventListener( "SceneMapper.OnBeforeReplacingScene", ReleaseTargetTexture );
			}
			else
			{
				eventDispatcher.removeEventListener( "SceneMapper.ScenesLoaded", Initialize );
				eventDispatcher.removeEventListener( "SceneMapper.OnBeforeReplacingScene", ReleaseTargetTexture );
			}
		}

		var guiManager = TheGame.ioc.getClass<IGUIManager>(false);
		if (guiManager != null)
		{
			if ( toSubscribed )
			{
				guiManager.onBeforeScreenOpening += ReleaseTargetTexture;
			}
			else
			{
				guiManager.onBeforeScreenOpening -= ReleaseTargetTexture;
			}
		}

		_subscribed = toSubscribed;
	}

	/// <summary>
	/// The event dispatcher passes an argument, so this wrapper ignores it and calls Initialize.
	/// </summary>
	void Initialize( object x ) //for eventListener
	{
		Initialize();
	}

	void ReleaseTargetTexture( object x ) // for eventListener
	{
		ReleaseTargetTexture();
	}

	/// <summary>
	/// Detaches the main camera from the render texture, so it renders normally while scenes or
	/// screens are swapped. The next Initialize reattaches it.
	/// </summary>
	void ReleaseTargetTexture()
	{
		if( MainCamera != null )
			MainCamera.targetTexture = null;
	}

	#endregion

	#region Color Grading

	/// <summary>
	/// Only sets the flag. The LUT is rebaked in the next OnPreRender in which colour grading is
	/// enabled.
	/// </summary>
	public void SetDirty ()
	{
		_dirty = true;
	}

	/// <summary>
	/// Builds a strip of dim tiles, each dim by dim, in a texture dim squared wide and dim high.
	/// Red rises across a tile, blue steps from tile to tile, and green rises by row. For dim 16,
	/// each channel goes from 0 to 1 in steps of 1/15.
	/// </summary>
	static Texture2D GenerateIdentityLut(int dim)
	{
		var newC = new Color[dim * dim * dim];
		float oneOverDim = 1.0f / (1.0f * dim - 1.0f);

		for (int i = 0; i < dim; i++)
		{
			for (int j = 0; j < dim; j++)
			{
				for (int k = 0; k < dim; k++)
				{
					// SetPixels is row-major with width dim squared, so k picks the row and i +
					// j*dim picks the column.
					newC[i + (j * dim) + (k * dim * dim)] = new Color((float)i * oneOverDim, Mathf.Abs((float)k * oneOverDim), (float)j * oneOverDim, 1.0f);
				}
			}
		}

		var tex = new Texture2D(dim * dim, dim, TextureFormat.RGB24, false, true)
		{
			name = "Identity LUT",
			filterMode = FilterMode.Bilinear,
			anisoLevel = 0,
			hideFlags = HideFlags.DontSave
		};

		tex.SetPixels(newC);
		tex.Apply();

		return tex;
	}

	/// <summary>
	/// Checks that the height equals the square root of the width, rounded down. This accepts
	/// 256x16 and 1024x32 but rejects 512x16, because the root of 512 rounds down to 22.
	/// </summary>
	bool CheckUserLut()
	{
		validUserLutSize = lut.texture.height == (int)Mathf.Sqrt(lut.texture.width);
		return validUserLutSize;
	}

	/// <summary>
	/// Divides each channel by the mean of the three, so that the mean becomes 1. For example, (2,
	/// 2, 2) becomes (1, 1, 1). A mean near zero returns white instead of dividing.
	/// </summary>
	static Color NormalizeColor(Color c)
	{
		float sum = (c.r + c.g + c.b) / 3f;

		if (Mathf.Approximately(sum, 0f))
		{
			return new Color(1f, 1f, 1f, 1f);
		}

		var output = new Color
		{
			r = c.r / sum,
			g = c.g / sum,
			b = c.b / sum,
			a = 1f
		};

		return output;
	}

	/// <summary>
	/// Packs the grading curves into one 256-wide row, with red, green and blue in RGB and the
	/// master curve in alpha, each clamped to 0 to 1.
	/// </summary>
	void GenCurveTexture ()
	{
		var tempCurvesSettings = colorGrading.curves;

		AnimationCurve master = tempCurvesSettings.master;
		AnimationCurve red = tempCurvesSettings.red;
		AnimationCurve green = tempCurvesSettings.green;
		AnimationCurve blue = tempCurvesSettings.blue;

		Color[] pixels = new Color[256];
		for ( float i = 0f; i <= 1f; i+=1f/255f )
		{
			float m = Mathf.Clamp(master.Evaluate(i), 0f, 1f);
			float r = Mathf.Clamp(red.Evaluate(i), 0f, 1f);
			float g = Mathf.Clamp(green.Evaluate(i), 0f, 1f);
			float b = Mathf.Clamp(blue.Evaluate(i), 0f, 1f);

			pixels[(int)Mathf.Floor( i*255f )] = new Color(r, g, b, m);
		}

		curveTexture.SetPixels(pixels);
		curveTexture.Apply();
	}

	/// <summary>
	/// A quadratic for y on the daylight locus as a function of x. At the D65 value x = 0.31271, it
	/// gives about 0.329.
	/// </summary>
	float StandardIlluminantY ( float x )
	{
		return 2.87f * x - 3f * x * x - 0.27509508f;
	}

	/// <summary>
	/// Converts xy chromaticity to XYZ at luminance 1, then to LMS cone space with the CAT02
	/// matrix.
	/// </summary>
	Vector3 CIExyToLMS ( float x, float y )
	{
		float Y = 1f;
		float X = Y * x / y;
		float Z = Y * (1f - x - y) / y;

		float L = 0.7328f * X + 0.4296f * Y - 0.1624f * Z;
		float M = -0.7036f * X + 1.6975f * Y + 0.0061f * Z;
		float S = 0.0030f * X + 0.0136f * Y + 0.9834f * Z;

		return new Vector3(L, M, S);
	}

	Vector3 GetWhiteBalance ()
	{
		float t1 = colorGrading.basics.temperatureShift;
		float t2 = colorGrading.basics.tint;

		// Get the CIE xy chromaticity of the reference white point.
		// Note: 0.31271 = x value on the D65 white point
		float x = 0.31271f - t1 * (t1 < 0f ? 0.1f : 0.05f);
		// Tint moves y by 0.05 per unit. A negative temperature moves x by 0.1 per unit and a
		// positive one by 0.05, so temperatureShift 1 gives x = 0.26271.
		float y = StandardIlluminantY(x) + t2 * 0.05f;

		// Calculate the coefficients in the LMS space.
		var w1 = new Vector3(0.949237f, 1.03542f, 1.08728f);
		Vector3 w2 = CIExyToLMS(x, y);
		// At zero temperature and tint, the computed white point's LMS matches w1, so the
		// per-channel scale is about (1, 1, 1).
		return new Vector3(w1.x / w2.x, w1.y / w2.y, w1.z / w2.z);
	}

	/// <summary>
	/// Reads the current internal LUT back into a new texture of the same size. That texture is not
	/// tracked here, so OnDisable does not destroy it.
	/// </summary>
	public Texture2D BakeLUT()
	{
		var lut = new Texture2D(internalLutRt.width, internalLutRt.height, TextureFormat.RGB24, false, true);
		RenderTexture.active = internalLutRt;
		lut.ReadPixels(new Rect(0, 0, lut.width, lut.height), 0, 0);
		RenderTexture.active = null;

		return lut;
	}

	#endregion

	#region Settings

	/// <summary>
	/// The user LUT is expected as a strip whose height is the square root of its width. Any other
	/// size falls back to the identity LUT.
	/// </summary>
	[Serializable]
	public struct LUTSettings
	{
		public bool enabled;
		[Tooltip("Custom lookup texture (strip format, e.g. 256x16).")]
		public Texture texture;
		[Range(0f, 1f), Tooltip("Blending factor.")]
		public float contribution;

		public static LUTSettings defaultSettings
		{
			get
			{
				return new LUTSettings
				{
					enabled = false,
					texture = null,
					contribution = 1f
				};
			}
		}
	}

	/// <summary>
	/// The values are the LUT edge length that lutSize returns.
	/// </summary>
	public enum ColorGradingPrecision
	{
		Normal = 16,
		High = 32
	}

	/// <summary>
	/// Shadow, midtone and highlight tints. White is the neutral value.
	/// </summary>
	[Serializable]
	public struct ColorWheelsSettings
	{
		[ColorUsage( false )]
		public Color shadows;
		[ColorUsage( false )]
		public Color midtones;
		[ColorUsage( false )]
		public Color highlights;

		public static ColorWheelsSettings defaultSettings
		{
			get
			{
				return new ColorWheelsSettings
				{
					shadows = Color.white,
					midtones = Color.white,
					highlights = Color.white
				};
			}
		}
	}

	/// <summary>
	/// Defaults are the neutral values: no shift, unit scale factors and zero vibrance.
	/// </summary>
	[Serializable]
	public struct BasicsSettings
	{
		[Range(-2f, 2f), Tooltip("Sets the white balance to a custom color temperature.")]
		public float temperatureShift;
		[Range(-2f, 2f), Tooltip("Sets the white balance to compensate for a green or magenta tint.")]
		public float tint;
		[Space]
		[Range(-0.5f, 0.5f), Tooltip("Shift the hue of all colors.")]
		public float hue;
		[Range(0f, 2f), Tooltip("Pushes the intensity of all colors.")]
		public float saturation;
		[Range(-1f, 1f), Tooltip("Adjusts the saturation so that clipping is minimized as colors approach full saturation.")]
		public float vibrance;
		[Range(0f, 10f), Tooltip("Brightens or darkens all colors.")]
		public float value;
		[Space]
		[Range(0f, 2f), Tooltip("Expands or shrinks the overall range of tonal values.")]
		public float contrast;
		[Range(0.01f, 5f), Tooltip("Contrast gain curve. Controls the steepness of the curve.")]
		public float gain;
		[Range(0.01f, 5f), Tooltip("Applies a pow function to the source.")]
		public float gamma;
		

		public static BasicsSettings defaultSettings
		{
			get
			{
				return new BasicsSettings
				{
					temperatureShift = 0f,
					tint = 0f,
					contrast = 1f,
					hue = 0f,
					saturation = 1f,
					value = 1f,
					vibrance = 0f,
					gain = 1f,
					gamma = 1f
				};
			}
		}
	}

	/// <summary>
	/// Three rows, used as the red, green and blue output mixes. The default is the identity
	/// matrix.
	/// </summary>
	[Serializable]
	public struct ChannelMixerSettings
	{
		public int currentChannel;
		public Vector3[] channels;

		public static ChannelMixerSettings defaultSettings
		{
			get
			{
				return new ChannelMixerSettings
				{
					currentChannel = 0,
					channels = new[]
					{
						new Vector3(1f, 0f, 0f),
						new Vector3(0f, 1f, 0f),
						new Vector3(0f, 0f, 1f)
					}
				};
			}
		}
	}

	/// <summary>
	/// Each default curve is a straight line from (0, 0) to (1, 1) with slope 1, so it leaves
	/// values unchanged.
	/// </summary>
	[Serializable]
	public struct CurvesSettings
	{
		[Curve]
		public AnimationCurve master;
		[Curve( 1f, 0f, 0f, 1f )]
		public AnimationCurve red;
		[Curve( 0f, 1f, 0f, 1f )]
		public AnimationCurve green;
		[Curve( 0f, 1f, 1f, 1f )]
		public AnimationCurve blue;

		public static AnimationCurve defaultCurve
		{
			get
			{
				return new AnimationCurve( new Keyframe( 0f, 0f, 1f, 1f ), new Keyframe( 1f, 1f, 1f, 1f ) );
			}
		}

		public static CurvesSettings defaultSettings
		{
			get
			{
				return new CurvesSettings
				{
					master = defaultCurve,
					red = defaultCurve,
					green = defaultCurve,
					blue = defaultCurve
				};
			}
		}
	}

	/// <summary>
	/// Edits through the colorGrading property mark the LUT dirty. Inspector edits go through
	/// OnValidate.
	/// </summary>
	[Serializable]
	public struct ColorGradingSettings
	{
		public bool enabled;
		[Tooltip("Internal LUT precision. \"Normal\" is 256x16, \"High\" is 1024x32. Prefer \"Normal\" on mobile devices.")]
		public ColorGradingPrecision precision;
		[Space, ImageEffects.ColorWheelGroup]
		public ColorWheelsSettings colorWheels;
		[Space, IndentedGroup]
		public BasicsSettings basics;
		[Space, ChannelMixer]
		public ChannelMixerSettings channelMixer;
		[Space, IndentedGroup]
		public CurvesSettings curves;
		[Space, Tooltip("Use dithering to try and minimize color banding in dark areas.")]
		public bool useDithering;
		[Tooltip("Displays the generated LUT in the top left corner of the GameView.")]
		public bool showDebug;

		public static ColorGradingSettings defaultSettings
		{
			get
			{
				return new ColorGradingSettings
				{
					enabled = false,
					useDithering = false,
					showDebug = false,
					precision = ColorGradingPrecision.Normal,
					colorWheels = ColorWheelsSettings.defaultSettings,
					basics = BasicsSettings.defaultSettings,
					channelMixer = ChannelMixerSettings.defaultSettings,
					curves = CurvesSettings.defaultSettings
				};
			}
		}

		/// <summary>
		/// Resets only the curves. The other grading settings are left as they are.
		/// </summary>
		internal void Reset ()
		{
			curves = CurvesSettings.defaultSettings;
		}
	}

	/// <summary>
	/// The threshold, intensity and tint go straight into the pass 0 shader values. Initialize
	/// overwrites them from the per-screen settings.
	/// </summary>
	[Serializable]
	public struct BloomSettings
	{
		public bool enabled;
		public Color tint;
		[Range(0f, 1.5f)]
		public float treshold;
		[Range(0f, 2.5f)]
		public float intensity;
		public bool isDirtyLenseEnabled;
		public string[] dirtyLenseTexturePaths;
		[Range(0, 1)]
		public float dirtyLensIntensity;

		public static BloomSettings defaultSettings
		{
			get
			{
				return new BloomSettings
				{
					enabled = false,
					tint = Color.white,
					treshold = 0.33f,
					intensity = 0.85f,
					isDirtyLenseEnabled = false,
					dirtyLenseTexturePaths = new string[0],
					dirtyLensIntensity = 0.5f
				};
			}
		}
	}

	/// <summary>
	/// The near and far bounds and d0 and d1 are fractions from 0 to 1. Validate keeps them in
	/// order, each at least 0.001 from the next.
	/// </summary>
	[Serializable]
	public struct DofSettings
	{
		public bool enabled;
		public bool ignoreGraphicsSettinsDof;
		public bool near;
		public bool middleBlur;
		[Range( 0, 1 )]
		public float nearStart;
		[Range( 0, 1 )]
		public float nearEnd;
		[Range( 0, 1 )]
		public float nearMaxCoC;
		[Range( 0, 1 )]
		public float farStart;
		[Range( 0, 1 )]
		public float farEnd;
		[Range( 0, 1 )]
		public float farMaxCoC;
		[Range( 0, 1 )]
		public float d0;
		[Range( 0, 1 )]
		public float d1;

		public static DofSettings defaultSettings
		{
			get
			{
				return new DofSettings
				{
					enabled = false,
					ignoreGraphicsSettinsDof = false,
					near = false,
					middleBlur = true,
					nearStart = 0f,
					nearEnd = 0.001f,
					nearMaxCoC = 1f,
					farStart = 0.01f,
					farEnd = 0.03f,
					farMaxCoC = 1f,
					d0 = 0.33f,
					d1 = 0.66f,
					_prevD0 = float.NaN,
					_prevD1 = float.NaN,
					_prevFarEnd = float.NaN,
					_prevFarStart = float.NaN,
					_prevNearEnd = float.NaN,
					_prevNearStart = float.NaN
				};
			}
		}

		/// <summary>
		/// The last values seen by Validate, used to find which field was changed. The defaults use
		/// NaN because NaN never equals anything, so each field counts as changed the first time.
		/// </summary>
		private float _prevNearStart;
		private float _prevNearEnd;
		private float _prevFarStart;
		private float _prevFarEnd;

		private float _prevD0;
		private float _prevD1;

		/// <summary>
		/// At most one of d0 and d1 is clamped per call. After that, only the first changed field
		/// among nearStart, nearEnd, farStart and farEnd is clamped before returning. Several edits
		/// at once therefore settle over several calls, and the other bounds are adjusted to fit
		/// the changed one.
		/// </summary>
		public void Validate ()
		{
			float mindiff = 0.001f;

			//special case, d0 && d1
			if (_prevD0 != d0)
			{
				// For example, with d1 = 0.5, a d0 of 0.6 becomes 0.499.
				if (d0 > d1 - mindiff)
					d0 = d1 - mindiff;

				if (d0 < mindiff)
					d0 = mindiff;
				_prevD0 = d0;
			}
			else if (_prevD1 != d1)
			{
				if (d1 < d0 + mindiff)
					d1 = d0 + mindiff;

				if (d1 > 1f - mindiff)
					d1 = 1f - mindiff;
				_prevD1 = d1;
			}

			// we need to find which variable were changed and then move one
			if (_prevNearStart != nearStart)
			{
				if (nearStart < 0)
					nearStart = 0;

				// With the default nearEnd of 0.001, any nearStart above 0 is clamped to 0.
				if (nearStart > nearEnd - mindiff)
					nearStart = nearEnd - mindiff;

				_prevNearStart = nearStart;
				return;
			}
			else if (_prevNearEnd != nearEnd)
			{
				if (nearEnd < nearStart + mindiff)
					nearEnd = nearStart + mindiff;

				if (nearEnd > farStart - mindiff)
					nearEnd = farStart - mindiff;
				
				_prevNearEnd = nearEnd;
				return;
			}
			else if (_prevFarStart != farStart)
			{
				if (farStart < nearEnd + mindiff)
					farStart = nearEnd + mindiff;

				if (farStart > farEnd - mindiff)
					farStart = farEnd - mindiff;

				_prevFarStart = farStart;
				return;
			}
			else if (_prevFarEnd != farEnd)
			{
				if (farEnd < farStart + mindiff)
					farEnd = farStart + mindiff;

				if (farEnd > 1f)
					farEnd = 1f;
				
				_prevFarEnd = farEnd;
				return;
			}
		}
	}

	/// <summary>
	/// The curves feed UpdateColorCorrectionRamp, and the saturation is set in OnPreRender.
	/// </summary>
	[Serializable]
	public struct ColorCorrectionSettings
	{
		public bool enabled;
		[Range(0f, 2f)]
		public float saturation;
		[Space, IndentedGroup]
		public CurvesSettings curves;

		public static ColorCorrectionSettings defaultSettings
		{
			get
			{
				return new ColorCorrectionSettings
				{
					saturation = 1f,
					curves = CurvesSettings.defaultSettings
				};
			}
		}

		internal void Reset ()
		{
			curves = CurvesSettings.defaultSettings;
		}
	}

	/// <summary>
	/// The frequencies are spawns or direction changes per second, used as reciprocals in
	/// RenderWaterDrops. rotationAmp is the largest heading angle in degrees.
	/// </summary>
	[Serializable]
	public struct WaterDropsSettings
	{
		public bool enabled;
		public Material material;
		public int maxCount;
		public float lifetime;
		public float speed;
		public float spawnFreq;
		public Gradient lifetimeColor;
		public float startWidth;
		public float endWidth;
		public float sectionLength;
		public float sectionLifetime;
		public float rotationFreq;
		[Range(0.0f, 45.0f)] public float rotationAmp;
		public float preWarmLength;

		public static WaterDropsSettings defaultSettings
		{
			get
			{
				return new WaterDropsSettings
				{
					material = null,
					maxCount = 10,
					lifetime = 5.0f,
					speed = 0.4f,
					spawnFreq = 1.0f,
					lifetimeColor = new Gradient(),
					startWidth = 0.1f,
					endWidth = 0.0f,
					sectionLength = 0.05f,
					sectionLifetime = 1.0f,
					rotationFreq = 1.0f,
					preWarmLength = 0.2f,
					rotationAmp = 15.0f
				};
			}
		}
	}
	#endregion
}
