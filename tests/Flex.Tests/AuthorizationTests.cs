/*
 * Checks the authorization pieces without a running host, each test building a ServiceCollection
 * with only what its component resolves. The permission test gives OperatorPermissionHandler a
 * rights store built from a bit array and runs the RequiresOperatorPermission filter directly. The
 * tree test builds the privileges editor tree and decodes a profile's bits into text. The API key
 * test runs the "API Key" scheme with no header, or with one it cannot use.
 */
using System.Collections;
using System.Security.Claims;
using Flex.Authorization;
using Flex.Authorization.ApiKeyValidation;
using Flex.Common.JSend.Mvc.ActionResults;
using Flex.EntityFrameworkCore;
using Flex.Privileges;
using Flex.Privileges.Extensions;
using Flex.Privileges.Tree;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.AspNetCore.Routing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flex.Tests;

public class AuthorizationTests
{
	// The operator of the request, with a profile whose rights bits are given (OperatorRightsStore reads them from the database).
	class ProfileRights(BitArray bits) : IOperatorRightsStore
	{
		/// <summary>
		/// Each lookup wraps the same array in a RightsDetail, so the handler reads exactly the
		/// bits that Granting filled.
		/// </summary>
		public IRightsDetail this[UserRights right] => new RightsDetail(bits, right);
		public bool LoadProfileInfo() => true;
		public bool IsAuthenticated => true;
		public bool FromContext => true;
		public Guid UserId => Guid.Empty;
		public string Email => null;
		public string Name => "op";
		public string Username => "op";
		public string ProfileName => "Profile";
		public int AdminLevel => 0;
		public string ClientId => null;
		public BitArray Rights => bits;
		public bool AllowWebUse => true;
	}

	/// <summary>
	/// Store and handler are registered as scoped, so they must be resolved from a scope, as the
	/// permission test does through CreateScope.
	/// </summary>
	static ServiceProvider Services(BitArray bits)
	{
		var services = new ServiceCollection();
		services.AddLogging();
		services.AddAuthorization();
		services.AddHttpContextAccessor();
		services.AddScoped<IAuthorizationHandler, OperatorPermissionHandler>();
		services.AddScoped<IOperatorRightsStore>(_ => new ProfileRights(bits));
		return services.BuildServiceProvider();
	}

	/// <summary>
	/// Sets each given right's field in a 256-bit array: a one-bit right gets 1, a wider one gets
	/// 3, which in a two-bit field sets both bits. For example, Granting(UserRights.FirstName) is
	/// the profile that decodes as Read-Write further down.
	/// </summary>
	static BitArray Granting(params UserRights[] rights)
	{
		var bits = new BitArray(256);
		foreach (var right in rights)
			right.SetValue(right.GetOffsetAttribute().BitCount == 1 ? 1 : 3, bits);
		return bits;
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public async Task RequiresOperatorPermission_LetsThroughOnlyAnOperatorWithTheRight(bool granted)
	{
		// The denied case still grants a right, just not Operators, so the profile has rights and
		// is refused only for the one the attribute asks for.
		var provider = Services(granted ? Granting(UserRights.Operators) : Granting(UserRights.allow_addNewDashboards));
		var http = new DefaultHttpContext { RequestServices = provider.CreateScope().ServiceProvider };
		http.Request.Method = "GET";
		http.Request.Headers.Accept = "application/json";
		// An authenticated "Bearer" identity with a sub claim, so a refusal comes from the rights
		// and not from an anonymous user.
		http.User = new ClaimsPrincipal(new ClaimsIdentity([new Claim("sub", Guid.NewGuid().ToString())], "Bearer"));
		// The accessor is pointed at this request before the filter runs, so anything resolved
		// through it sees the same context and user.
		http.RequestServices.GetRequiredService<IHttpContextAccessor>().HttpContext = http;

		var attribute = new RequiresOperatorPermissionAttribute(UserRights.Operators);
		// CreateInstance is given the scoped provider, which is where the filter's scoped handler
		// and rights store come from.
		var filter = (IAsyncAuthorizationFilter)attribute.CreateInstance(http.RequestServices);
		var context = new AuthorizationFilterContext(new ActionContext(http, new RouteData(), new ActionDescriptor()), []);
		await filter.OnAuthorizationAsync(context);

		// A null Result lets the action run, while a denial is a JSendResult or a subclass of it,
		// hence exactMatch false.
		if (granted) Assert.Null(context.Result);
		else Assert.IsType<JSendResult>(context.Result, exactMatch: false);
	}

	[Fact]
	public void TreeBuilder_BuildsTheEditorTree_AndAProfileDecodes()
	{
		var services = new ServiceCollection();
		services.AddSingleton<IActionContextAccessor>(new ActionContextAccessor
		{
			ActionContext = new ActionContext(new DefaultHttpContext(), new RouteData(), new ActionDescriptor())
		});
		services.AddSingleton<IUrlHelperFactory, UrlHelperFactory>();

		// The provider holds only an action context accessor, built on an empty request, and a URL
		// helper factory.
		var tree = new TreeBuilder().BuildTreeData(services.BuildServiceProvider()).ToList();

		var personnel = Assert.Single(tree, p => p.Description == "Personnel");
		var fields = Assert.Single(personnel.Rights, p => p.Description == "Fields");
		// The first entry under Personnel > Fields must be a ValueTreeData (or a subclass) for
		// FirstName with a read-write value type.
		var firstName = Assert.IsType<ValueTreeData>(fields.Rights.First(), exactMatch: false);
		Assert.Equal((UserRights.FirstName, ValueTreeData.ValueType.ReadWrite), (firstName.UserRight, firstName.Type));

		var profile = Granting(UserRights.FirstName);
		// The bits that Granting set for FirstName decode to Read-Write, while Operators, left at
		// zero, decodes to Denied.
		Assert.Equal("Read-Write", UserRights.FirstName.ValueToString(profile));
		Assert.Equal("Denied", UserRights.Operators.ValueToString(profile));
	}

	[Theory]
	[InlineData(null, false, false)]
	[InlineData("bm90LWEta2V5", true, false)]
	public async Task ApiKey_WithoutOrWithAnUnreadableKey_SignsNobodyIn(string key, bool attempted, bool succeeded)
	{
		var services = new ServiceCollection();
		services.AddLogging();
		services.AddSingleton(typeof(ISession<>), typeof(Session<>));
		services.AddDbContext<DraravanFusionModel>(o => o.UseSqlServer("Server=127.0.0.1;Database=flex"));
		services.AddScoped<IApiKeyAuthentication, ApiKeyAuthentication>();
		services.AddAuthentication().AddApiKeySupport();
		var http = new DefaultHttpContext { RequestServices = services.BuildServiceProvider().CreateScope().ServiceProvider };
		// In the null case no header is sent and the result is None, giving (false, false). With a
		// value present the scheme attempts and fails, giving (true, false).
		if (key != null) http.Request.Headers[ApiKeyAuthenticationHandler.HeaderName] = key;

		var result = await http.AuthenticateAsync("API Key");

		Assert.Equal((attempted, succeeded), (!result.None, result.Succeeded));
	}
}
