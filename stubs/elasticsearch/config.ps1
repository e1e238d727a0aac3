# Stand-in for the platform's Elasticsearch installation settings, of which the installer reads the
# version to offer (the site's Elasticsearch5ServerUrl setting is for the 5.x line).
$elasticVersion = '5.6.16'
